/*
 * Signs a RestSharp request in place with AWS Signature Version 4. It sets host and x-amz-date,
 * builds the canonical request from method, path, sorted query, the host and x-amz- headers and a
 * body hash, and hashes that into the string to sign. The signing key comes from chaining HMACs
 * over date, region, service and "aws4_request", and the result goes into the Authorization
 * header. A query parameter, x-amz- header or body added after Sign is not covered by the
 * signature, so signing has to be the last change before sending.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;

namespace common.spapi.signature
{
    /// <summary>
    /// AWS Signature Version 4 (AWS4-HMAC-SHA256, サービス execute-api) でリクエストに署名する
    /// </summary>
    public class AWSSigV4Signer
    {
        private const string Algorithm = "AWS4-HMAC-SHA256";
        private const string Service = "execute-api";

        private readonly AWSAuthenticationCredentials credentials;

        public AWSSigV4Signer(AWSAuthenticationCredentials _credentials)
        {
            credentials = _credentials;
        }

        /// <summary>
        /// host、x-amz-date ヘッダーと Authorization ヘッダーを付けて返す
        /// </summary>
        public RestRequest Sign(RestRequest _request, string _host)
        {
            // One UTC instant feeds both x-amz-date and the scope date, so the two cannot disagree
            // if the clock crosses midnight between reads.
            var dtNow = DateTime.UtcNow;
            var sAmzDate = dtNow.ToString("yyyyMMdd'T'HHmmss'Z'");
            var sScope = string.Format("{0}/{1}/{2}/aws4_request", dtNow.ToString("yyyyMMdd"), credentials.Region, Service);

            // 署名するヘッダー（送るHostヘッダーも署名した値にそろえる）
            _request.AddOrUpdateHeader("host", _host);
            _request.AddOrUpdateHeader("x-amz-date", sAmzDate);
            // Only host and x-amz- headers are signed, so Authorization and content type go
            // unsigned. Names are lower-cased and values trimmed, then sorted ordinally: host,
            // x-amz-access-token, x-amz-date.
            var headers = _request.Parameters.Where(p => p.Type == ParameterType.HttpHeader)
                                             .Select(p => new { Name = p.Name.ToLowerInvariant(), Value = p.Value?.ToString().Trim() ?? "" })
                                             .Where(h => h.Name == "host" || h.Name.StartsWith("x-amz-"))
                                             .OrderBy(h => h.Name, StringComparer.Ordinal)
                                             .ToList();
            var sSignedHeaders = string.Join(";", headers.Select(h => h.Name));

            // Names and values are encoded first, then whole "name=value" pairs are sorted
            // ordinally, so "a=2" comes before "b=1".
            var sQuery = string.Join("&", _request.Parameters.Where(p => p.Type == ParameterType.QueryString)
                                                             .Select(p => UriEncode(p.Name) + "=" + UriEncode(p.Value?.ToString() ?? ""))
                                                             .OrderBy(s => s, StringComparer.Ordinal));

            // Empty segments are dropped, so "catalog//items/" becomes "/catalog/items", an empty
            // resource becomes "/", and a space inside a segment becomes %20.
            var sPath = "/" + string.Join("/", (_request.Resource ?? "").Split('/').Where(s => s != "").Select(UriEncode));

            // Only the first body parameter is hashed; with none, the hash is of the empty string.
            var body = _request.Parameters.FirstOrDefault(p => p.Type == ParameterType.RequestBody);

            // The header block already ends with its own newline, so joining leaves a blank line
            // before the signed-header list, as SigV4 expects.
            var sCanonicalRequest = string.Join("\n",
                _request.Method.ToString().ToUpperInvariant(),
                sPath,
                sQuery,
                string.Concat(headers.Select(h => h.Name + ":" + h.Value + "\n")),
                sSignedHeaders,
                Hex(Sha256(Encoding.UTF8.GetBytes(body?.Value?.ToString() ?? ""))));

            var sStringToSign = string.Join("\n", Algorithm, sAmzDate, sScope, Hex(Sha256(Encoding.UTF8.GetBytes(sCanonicalRequest))));

            // 署名キー
            var key = Hmac(Encoding.UTF8.GetBytes("AWS4" + credentials.SecretKey), dtNow.ToString("yyyyMMdd"));
            key = Hmac(key, credentials.Region);
            key = Hmac(key, Service);
            key = Hmac(key, "aws4_request");

            // The signature is lower-case hex of HMAC(key, string to sign); naming the scope and
            // signed headers lets the server rebuild the same canonical request.
            _request.AddOrUpdateHeader("Authorization", string.Format("{0} Credential={1}/{2}, SignedHeaders={3}, Signature={4}", Algorithm, credentials.AccessKeyId, sScope, sSignedHeaders, Hex(Hmac(key, sStringToSign))));

            return _request;
        }

        /// <summary>
        /// RFC 3986 のURIエンコード（英数字と -_.~ 以外を %XX に）
        /// </summary>
        private static string UriEncode(string _value)
        {
            var sb = new StringBuilder();
            // Works byte by byte over UTF-8, so "é" becomes %C3%A9; bytes 0x80 and above never
            // fall in the unreserved ranges, so they are always escaped.
            foreach (var b in Encoding.UTF8.GetBytes(_value))
            {
                var c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        private static byte[] Sha256(byte[] _data)
        {
            using (var sha = SHA256.Create()) return sha.ComputeHash(_data);
        }

        private static byte[] Hmac(byte[] _key, string _data)
        {
            using (var hmac = new HMACSHA256(_key)) return hmac.ComputeHash(Encoding.UTF8.GetBytes(_data));
        }

        private static string Hex(byte[] _data)
        {
            // Lower-case two-digit hex, the form SigV4 uses for hashes and the signature.
            return string.Concat(_data.Select(b => b.ToString("x2")));
        }
    }
}
