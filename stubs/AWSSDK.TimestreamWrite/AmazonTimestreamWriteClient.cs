// Stand-in for AWSSDK.TimestreamWrite, which is not served here: only the members LineView calls.
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.TimestreamWrite.Model;
using Newtonsoft.Json;

namespace Amazon.TimestreamWrite
{
    public class AmazonTimestreamWriteConfig
    {
        public string ServiceURL { get; set; }
        public RegionEndpoint RegionEndpoint { get; set; }
    }

    /// <summary>
    /// Sends WriteRecords in the service's JSON protocol (awsJson1_0), signed with Signature
    /// Version 4, to ServiceURL, or to the region's ingest endpoint when that is not set.
    /// </summary>
    public class AmazonTimestreamWriteClient : IDisposable
    {
        private const string Target = "Timestream_20181101.WriteRecords";
        private const string ContentType = "application/x-amz-json-1.0";
        private readonly AWSCredentials _credentials;
        private readonly Uri _endpoint;
        private readonly string _region;
        private readonly HttpClient _httpClient = new HttpClient();

        public AmazonTimestreamWriteClient(AWSCredentials credentials, AmazonTimestreamWriteConfig config)
        {
            _credentials = credentials;
            // When RegionEndpoint is null this stub falls back to us-east-1, whereas the SDK
            // resolves the region from its fallback chain of settings and throws if none is found.
            _region = config.RegionEndpoint?.SystemName ?? "us-east-1";
            _endpoint = new Uri(config.ServiceURL ?? $"https://ingest.timestream.{_region}.amazonaws.com/");
        }

        public async Task<WriteRecordsResponse> WriteRecordsAsync(WriteRecordsRequest request, CancellationToken cancellationToken = default)
        {
            string body = JsonConvert.SerializeObject(new
            {
                request.DatabaseName,
                request.TableName,
                Records = request.Records?.Select(r => new
                {
                    Dimensions = r.Dimensions?.Select(d => new { d.Name, d.Value }),
                    r.MeasureName,
                    r.MeasureValue,
                    MeasureValueType = r.MeasureValueType?.Value,
                    r.Time,
                    TimeUnit = r.TimeUnit?.Value,
                    r.Version
                })
            }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            var message = new HttpRequestMessage(HttpMethod.Post, _endpoint) { Content = new ByteArrayContent(Encoding.UTF8.GetBytes(body)) };
            message.Content.Headers.ContentType = new MediaTypeHeaderValue(ContentType);
            message.Headers.Add("X-Amz-Target", Target);
            Sign(message, body, _credentials.GetCredentials(), DateTime.UtcNow);

            // The request is sent once; the SDK client retries throttled and transient failures
            // under its retry policy.
            using (HttpResponseMessage response = await _httpClient.SendAsync(message, cancellationToken).ConfigureAwait(false))
            {
                string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    // The SDK turns an error reply into a typed exception, such as
                    // ValidationException or RejectedRecordsException, with its error code parsed;
                    // this stub throws the base type with the raw body as message.
                    throw new AmazonServiceException($"WriteRecords failed ({(int)response.StatusCode}): {text}") { StatusCode = response.StatusCode };
                }
                return new WriteRecordsResponse { HttpStatusCode = response.StatusCode, ContentLength = text.Length };
            }
        }

        private void Sign(HttpRequestMessage message, string body, ImmutableCredentials credentials, DateTime now)
        {
            string amzDate = now.ToString("yyyyMMddTHHmmssZ");
            string scope = $"{now:yyyyMMdd}/{_region}/timestream/aws4_request";
            message.Headers.Add("X-Amz-Date", amzDate);
            string canonicalHeaders = $"content-type:{ContentType}\nhost:{_endpoint.Authority}\nx-amz-date:{amzDate}\nx-amz-target:{Target}\n";
            const string signedHeaders = "content-type;host;x-amz-date;x-amz-target";
            string canonicalRequest = $"POST\n{_endpoint.AbsolutePath}\n\n{canonicalHeaders}\n{signedHeaders}\n{Hex(Sha256(body))}";
            string stringToSign = $"AWS4-HMAC-SHA256\n{amzDate}\n{scope}\n{Hex(Sha256(canonicalRequest))}";
            byte[] key = Encoding.UTF8.GetBytes("AWS4" + credentials.SecretKey);
            foreach (string part in new[] { now.ToString("yyyyMMdd"), _region, "timestream", "aws4_request" })
            {
                key = Hmac(key, part);
            }
            message.Headers.TryAddWithoutValidation("Authorization",
                $"AWS4-HMAC-SHA256 Credential={credentials.AccessKey}/{scope}, SignedHeaders={signedHeaders}, Signature={Hex(Hmac(key, stringToSign))}");
            if (credentials.UseToken)
            {
                message.Headers.Add("X-Amz-Security-Token", credentials.Token);
            }
        }

        private static byte[] Sha256(string text)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        private static byte[] Hmac(byte[] key, string text)
        {
            using (var hmac = new HMACSHA256(key))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        private static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
