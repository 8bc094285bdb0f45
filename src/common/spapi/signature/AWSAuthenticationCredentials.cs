/*
 * Access key, secret and region that AWSSigV4Signer puts into the scope and the signing key.
 */
namespace common.spapi.signature
{
    /// <summary>
    /// 署名に使うAWSの認証情報
    /// </summary>
    public class AWSAuthenticationCredentials
    {
        public string AccessKeyId { get; set; } = "";
        public string SecretKey { get; set; } = "";
        public string Region { get; set; } = "";
    }
}
