-- Stand-in data: registers the second key set of stubs/spapi/data/keys.json as the shared server's key.
USE amazonproduct;
DELETE FROM api_spapi WHERE accesskey = 'AKIASTANDIN00000002';
INSERT INTO api_spapi (clientid, clientsecret, accesskey, secretkey, refreshtoken)
VALUES ('amzn1.application-oa2-client.standin0002', 'standin-client-secret-0002', 'AKIASTANDIN00000002', 'standinSecretAccessKey0000000000000002', 'Atzr|standin-refresh-token-0002');
