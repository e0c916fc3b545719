/*
 * Builds S3, DynamoDB and Timestream clients once in the constructor, all with the same
 * credentials and either the named region or the override endpoint. ConnectToAwsServicesAsync is
 * the only method that catches exceptions; it turns the outcome into Authenticated and an event.
 * The upload methods do not consult Authenticated, and any SDK exception from them reaches the
 * awaiting caller. The DynamoDB uploads go through PutItem, which resolves an appSettings key to a
 * table name.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.TimestreamWrite;
using Amazon.TimestreamWrite.Model;
using Prism.Events;
using Torbenia.LineScan.LineView.Core.Events;

namespace Torbenia.LineScan.LineView.Core.Services
{
    /// <summary>
    /// The station's uploads to AWS: result files to S3, result items to DynamoDB and hub functional
    /// measures to Timestream. Region, endpoint, bucket, table names and credentials come from the
    /// appSettings (Aws*); with AwsServiceUrl set, every client talks to that endpoint instead of AWS.
    /// </summary>
    public class AwsService
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly AmazonS3Client _s3Client;
        private readonly AmazonDynamoDBClient _dynamoDbClient;
        private readonly AmazonTimestreamWriteClient _timestreamClient;
        /// <summary>
        /// These fields are read from appSettings when the object is built; a missing key leaves
        /// the field null.
        /// </summary>
        private readonly string _serviceUrl = ConfigurationManager.AppSettings["AwsServiceUrl"];
        private readonly string _region = ConfigurationManager.AppSettings["AwsRegion"];
        private readonly string _bucketName = ConfigurationManager.AppSettings["AwsS3BucketName"];

        public bool Authenticated { get; private set; }

        public AwsService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            var credentials = new BasicAWSCredentials(ConfigurationManager.AppSettings["AwsAccessKeyId"], ConfigurationManager.AppSettings["AwsSecretAccessKey"]);
            // The region is resolved in both cases but is only applied in the branch without a
            // service URL.
            var region = RegionEndpoint.GetBySystemName(_region);
            // A missing or empty AwsServiceUrl selects the real regional AWS endpoints.
            if (string.IsNullOrEmpty(_serviceUrl))
            {
                _s3Client = new AmazonS3Client(credentials, new AmazonS3Config { RegionEndpoint = region });
                _dynamoDbClient = new AmazonDynamoDBClient(credentials, new AmazonDynamoDBConfig { RegionEndpoint = region });
                _timestreamClient = new AmazonTimestreamWriteClient(credentials, new AmazonTimestreamWriteConfig { RegionEndpoint = region });
            }
            else
            {
                // ForcePathStyle puts the bucket in the path after the endpoint instead of in the
                // host name, which matches the second form built by GetS3BucketRootUrl.
                _s3Client = new AmazonS3Client(credentials, new AmazonS3Config { ServiceURL = _serviceUrl, ForcePathStyle = true });
                _dynamoDbClient = new AmazonDynamoDBClient(credentials, new AmazonDynamoDBConfig { ServiceURL = _serviceUrl });
                _timestreamClient = new AmazonTimestreamWriteClient(credentials, new AmazonTimestreamWriteConfig { ServiceURL = _serviceUrl });
            }
        }

        /// <summary>
        /// Checks that the configured bucket answers with these credentials, sets Authenticated and
        /// publishes it as AwsConnectionChangedEvent.
        /// </summary>
        public async Task ConnectToAwsServicesAsync()
        {
            try
            {
                // Any failure here, such as bad credentials, a missing bucket or no network, goes
                // to the catch block. This call only probes access; the result is discarded.
                await _s3Client.GetBucketLocationAsync(_bucketName);
                Authenticated = true;
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.CLOUD, "AWS: connected to S3 bucket " + _bucketName);
            }
            catch (System.Exception ex)
            {
                Authenticated = false;
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.CLOUD, "AWS: connect failed: " + ex.Message);
            }
            // Runs after either branch, so every call publishes exactly one true or false.
            _eventAggregator.GetEvent<AwsConnectionChangedEvent>().Publish(Authenticated);
        }

        /// <summary>Uploads localFile to the bucket under the key s3FolderKey/fileName.</summary>
        public async Task SendToS3(string localFile, string s3FolderKey, string fileName)
        {
            // For example, folder key "results/123" and file name "a.csv" give the key
            // "results/123/a.csv". The log line below runs only if the put did not throw.
            await _s3Client.PutObjectAsync(new PutObjectRequest { BucketName = _bucketName, Key = s3FolderKey + "/" + fileName, FilePath = localFile });
            Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.CLOUD, "AWS: sent " + localFile + " to " + s3FolderKey + "/" + fileName);
        }

        /// <summary>The URL that an object's key is appended to, ending in '/'.</summary>
        public string GetS3BucketRootUrl()
        {
            // With the service URL set, TrimEnd drops trailing slashes so exactly one '/' comes
            // before the bucket name. In both forms the result ends in '/', so a key can be
            // appended directly.
            return string.IsNullOrEmpty(_serviceUrl)
                ? "https://" + _bucketName + ".s3." + _region + ".amazonaws.com/"
                : _serviceUrl.TrimEnd('/') + "/" + _bucketName + "/";
        }

        /// <summary>
        /// Passes the appSettings key, not the table name; PutItem looks up the name.
        /// </summary>
        public Task UploadToLensAlignmentTable(Dictionary<string, AttributeValue> item)
        {
            return PutItem("AwsLensAlignmentTable", item);
        }

        public Task UploadToCameraAsseblyTable(Dictionary<string, AttributeValue> item)
        {
            return PutItem("AwsCameraAssemblyTable", item);
        }

        /// <summary>Stores the JSON object (the hub functional EolReport) as one DynamoDB item.</summary>
        public Task UploadToHubFunctionalTable(string json)
        {
            // Document.FromJson parses the whole string before any request is sent, so malformed
            // JSON throws here and nothing is stored.
            return PutItem("AwsHubFunctionalTable", Document.FromJson(json).ToAttributeMap());
        }

        public async Task UploadToTimestreamDb(List<Record> records)
        {
            // The database and table names are read from appSettings on every call.
            await _timestreamClient.WriteRecordsAsync(new WriteRecordsRequest
            {
                DatabaseName = ConfigurationManager.AppSettings["AwsTimestreamDatabase"],
                TableName = ConfigurationManager.AppSettings["AwsTimestreamTable"],
                Records = records
            });
            Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.CLOUD, "AWS: " + records.Count + " records written to Timestream");
        }

        private async Task PutItem(string tableSetting, Dictionary<string, AttributeValue> item)
        {
            // tableSetting is an appSettings key; if the key is missing, table is null.
            string table = ConfigurationManager.AppSettings[tableSetting];
            await _dynamoDbClient.PutItemAsync(new PutItemRequest { TableName = table, Item = item });
            Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.CLOUD, "AWS: item stored in DynamoDB table " + table);
        }
    }
}
