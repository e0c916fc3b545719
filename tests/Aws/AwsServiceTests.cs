using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Amazon.DynamoDBv2.Model;
using Amazon.TimestreamWrite;
using Amazon.TimestreamWrite.Model;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.Services;
using Xunit;
using Record = Amazon.TimestreamWrite.Model.Record;

namespace LineView.Tests.Aws
{
    /// <summary>AwsService against stubs/AwsStandIn, started on a free loopback port for each test.</summary>
    public class AwsServiceTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly StandInProcess _standIn;
        private readonly EventAggregator _events = new EventAggregator();
        /// <summary>
        /// Records every value the service publishes in order, so a test can assert both how many
        /// times a connect attempt published and what it published.
        /// </summary>
        private readonly List<bool> _published = new List<bool>();

        public AwsServiceTests()
        {
            int port = StandInProcess.FreePort();
            Directory.CreateDirectory(Path.Combine(_folder, "s3", "lineview-results"));
            _standIn = new StandInProcess("AwsStandIn.exe " + port + " " + _folder);
            // Setup fails here if the process reports a port other than the one it was asked for,
            // before any test addresses it.
            Assert.Equal(port, _standIn.Port);
            StandInProcess.PointAwsAt("http://127.0.0.1:" + port);
            // _published.Add is a method group whose target is the list this instance holds, so
            // the subscription lasts as long as the test.
            _events.GetEvent<AwsConnectionChangedEvent>().Subscribe(_published.Add);
        }

        public void Dispose()
        {
            _standIn.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task ConnectSetsAuthenticatedAndPublishesIt()
        {
            var aws = new AwsService(_events);
            await aws.ConnectToAwsServicesAsync();

            Assert.True(aws.Authenticated);
            // Exactly one publish, carrying true; a second publish or a false would fail the
            // sequence comparison.
            Assert.Equal(new[] { true }, _published);
        }

        [Fact]
        public async Task UnreachableEndpointLeavesAuthenticatedFalse()
        {
            StandInProcess.PointAwsAt("http://127.0.0.1:" + StandInProcess.FreePort());
            var aws = new AwsService(_events);
            await aws.ConnectToAwsServicesAsync();

            Assert.False(aws.Authenticated);
            // A failed attempt still publishes, once, with false.
            Assert.Equal(new[] { false }, _published);
        }

        [Fact]
        public async Task SendToS3StoresFileUnderCallersKey()
        {
            // The source file sits at the folder root, outside s3, so the only copy under the
            // bucket is the uploaded one.
            string file = Path.Combine(_folder, "accuracy_test_results.csv");
            File.WriteAllText(file, "shot,speed\n1,42.5\n");
            var aws = new AwsService(_events);
            await aws.SendToS3(file, "accuracy-evaluation/sim1/run1", "accuracy_test_results.csv");

            // The expected key is the prefix and the file name joined with a slash:
            // "accuracy-evaluation/sim1/run1" plus "accuracy_test_results.csv".
            string key = "accuracy-evaluation/sim1/run1/accuracy_test_results.csv";
            Assert.Equal("shot,speed\n1,42.5\n", File.ReadAllText(Path.Combine(_folder, "s3", "lineview-results", key)));
            // Root URL plus key must have the path /lineview-results/<key>, so the root's path is
            // the bucket name with a trailing slash.
            Assert.Equal("/lineview-results/" + key, new Uri(aws.GetS3BucketRootUrl() + key).AbsolutePath);
        }

        [Fact]
        public async Task DynamoDbUploadsStoreTheItems()
        {
            var aws = new AwsService(_events);
            await aws.UploadToLensAlignmentTable(new Dictionary<string, AttributeValue>
            {
                { "cameraSerial", new AttributeValue { S = "CAM123" } },
                { "allTestsPassed", new AttributeValue { BOOL = true } },
                { "testArtifactUrl", new AttributeValue { SS = new List<string> { "u1", "u2" } } }
            });
            // The JSON is converted to DynamoDB attributes: strings become S, the number 3.3
            // becomes N, and nested objects become M maps, as the asserts below trace.
            await aws.UploadToHubFunctionalTable("{ \"g3lsHubSerial\": \"HUB9\", \"allTestsPass\": false, \"testResults\": { \"Voltage\": { \"result\": 3.3 } } }");

            // Each table folder holds a single item file in this test, so taking the first file
            // from GetFiles does not depend on listing order.
            var lens = JObject.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(_folder, "dynamodb", "LensAlignment"))[0]));
            Assert.Equal("CAM123", (string)lens["cameraSerial"]["S"]);
            Assert.True((bool)lens["allTestsPassed"]["BOOL"]);
            // The string set must come back in the order it was given.
            Assert.Equal(new[] { "u1", "u2" }, lens["testArtifactUrl"]["SS"].ToObject<string[]>());
            var hub = JObject.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(_folder, "dynamodb", "HubFunctional"))[0]));
            Assert.Equal("HUB9", (string)hub["g3lsHubSerial"]["S"]);
            // DynamoDB N values are carried as strings, so 3.3 is compared as the text "3.3".
            Assert.Equal("3.3", (string)hub["testResults"]["M"]["Voltage"]["M"]["result"]["N"]);
        }

        [Fact]
        public async Task TimestreamUploadStoresTheRecords()
        {
            var aws = new AwsService(_events);
            await aws.UploadToTimestreamDb(new List<Record>
            {
                new Record
                {
                    Version = 1,
                    Dimensions = new List<Dimension> { new Dimension { Name = "hubSerial", Value = "HUB9" } },
                    MeasureName = "Voltage",
                    MeasureValue = "3.3",
                    MeasureValueType = MeasureValueType.DOUBLE,
                    TimeUnit = TimeUnit.SECONDS,
                    Time = "1700000000"
                }
            });

            var records = JArray.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(_folder, "timestream", "LineView", "HubFunctional"))[0]));
            Assert.Equal("Voltage", (string)records[0]["MeasureName"]);
            Assert.Equal("DOUBLE", (string)records[0]["MeasureValueType"]);
            Assert.Equal("HUB9", (string)records[0]["Dimensions"][0]["Value"]);
        }
    }
}
