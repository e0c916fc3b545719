// Stand-in for the AWS endpoints that LineView's AwsService calls: S3 (GetBucketLocation, PutObject),
// DynamoDB (PutItem) and Timestream Write (WriteRecords). A plain HTTP server on 127.0.0.1:<port> that
// stores what it receives under <folder>; no signing or access checks. Buckets are the folders under
// <folder>/s3. Start: mono AwsStandIn.exe <port> <folder>
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AwsStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("listening on " + args[0]);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context.Request, context.Response, args[1]);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Handle(HttpListenerRequest request, HttpListenerResponse response, string folder)
        {
            string target = request.Headers["X-Amz-Target"];
            if (target != null)
            {
                // DynamoDB and Timestream speak JSON 1.0: POST / with the operation named in X-Amz-Target.
                var body = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
                string answer;
                string file;
                if (target == "DynamoDB_20120810.PutItem")
                {
                    // Any table name is accepted and each item gets a new file, so a repeated key
                    // adds a copy. DynamoDB instead rejects an unknown table with
                    // ResourceNotFoundException and replaces an item that has the same primary
                    // key.
                    file = Path.Combine(folder, "dynamodb", (string)body["TableName"]);
                    Directory.CreateDirectory(file);
                    File.WriteAllText(Path.Combine(file, Guid.NewGuid().ToString("N") + ".json"), body["Item"].ToString());
                    answer = "{}";
                }
                else if (target == "Timestream_20181101.WriteRecords")
                {
                    file = Path.Combine(folder, "timestream", (string)body["DatabaseName"], (string)body["TableName"]);
                    Directory.CreateDirectory(file);
                    File.WriteAllText(Path.Combine(file, Guid.NewGuid().ToString("N") + ".json"), body["Records"].ToString());
                    // Only Total is returned here. Timestream also reports MemoryStore and
                    // MagneticStore counts, and it rejects an unknown database or table.
                    answer = "{\"RecordsIngested\":{\"Total\":" + ((JArray)body["Records"]).Count + "}}";
                }
                else
                {
                    response.StatusCode = 400;
                    answer = "{\"__type\":\"UnknownOperationException\"}";
                }
                response.ContentType = "application/x-amz-json-1.0";
                Write(response, answer);
                return;
            }
            // S3, path style: /bucket?location or PUT /bucket/key.
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
            string bucket = path.Split('/')[0];
            response.ContentType = "application/xml";
            if (!Directory.Exists(Path.Combine(folder, "s3", bucket)))
            {
                response.StatusCode = 404;
                Write(response, "<Error><Code>NoSuchBucket</Code><Message>The specified bucket does not exist</Message><BucketName>" + bucket + "</BucketName></Error>");
            }
            else if (request.HttpMethod == "GET" && request.Url.Query.StartsWith("?location"))
            {
                // Every bucket gets an empty constraint here, which S3 returns only for buckets in
                // us-east-1.
                Write(response, "<LocationConstraint xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"></LocationConstraint>");
            }
            else if (request.HttpMethod == "PUT" && path.Length > bucket.Length + 1)
            {
                var data = new MemoryStream();
                request.InputStream.CopyTo(data);
                byte[] bytes = data.ToArray();
                if ((request.Headers["Content-Encoding"] ?? "").Contains("aws-chunked"))
                {
                    bytes = Unchunk(bytes);
                }
                string file = Path.Combine(folder, "s3", path);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, bytes);
                using (var md5 = MD5.Create())
                {
                    response.AddHeader("ETag", "\"" + BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant() + "\"");
                }
            }
            else
            {
                // Object GET, HEAD and DELETE get 501 here, while S3 serves them.
                response.StatusCode = 501;
            }
        }

        /// <summary>Body of an aws-chunked upload: "hexsize[;chunk-signature=..]\r\ndata\r\n" up to a 0-size chunk and its trailers.</summary>
        private static byte[] Unchunk(byte[] body)
        {
            var data = new MemoryStream();
            int pos = 0;
            while (true)
            {
                int lineEnd = Array.IndexOf(body, (byte)'\n', pos);
                int size = Convert.ToInt32(Encoding.ASCII.GetString(body, pos, lineEnd - pos).Split(';')[0].Trim(), 16);
                if (size == 0)
                {
                    return data.ToArray();
                }
                data.Write(body, lineEnd + 1, size);
                pos = lineEnd + 1 + size + 2;
            }
        }

        private static void Write(HttpListenerResponse response, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
