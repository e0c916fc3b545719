// Stand-in for AWSSDK.TimestreamWrite, which is not served here: only the members LineView calls.
using System.Collections.Generic;
using Amazon.Runtime;

namespace Amazon.TimestreamWrite
{
    /// <summary>
    /// Only SECONDS is defined; the SDK also has MILLISECONDS, MICROSECONDS and NANOSECONDS.
    /// </summary>
    public class TimeUnit : ConstantClass
    {
        public static readonly TimeUnit SECONDS = new TimeUnit("SECONDS");

        public TimeUnit(string value) : base(value)
        {
        }
    }

    public class MeasureValueType : ConstantClass
    {
        public static readonly MeasureValueType BOOLEAN = new MeasureValueType("BOOLEAN");
        public static readonly MeasureValueType DOUBLE = new MeasureValueType("DOUBLE");
        public static readonly MeasureValueType VARCHAR = new MeasureValueType("VARCHAR");

        public MeasureValueType(string value) : base(value)
        {
        }
    }
}

namespace Amazon.TimestreamWrite.Model
{
    public class Dimension
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class Record
    {
        public List<Dimension> Dimensions { get; set; }
        public string MeasureName { get; set; }
        public string MeasureValue { get; set; }
        public MeasureValueType MeasureValueType { get; set; }
        public string Time { get; set; }
        public TimeUnit TimeUnit { get; set; }
        public long? Version { get; set; }
    }

    public class WriteRecordsRequest
    {
        public string DatabaseName { get; set; }
        public string TableName { get; set; }
        public List<Record> Records { get; set; }
    }

    /// <summary>
    /// Empty here, whereas the SDK's WriteRecordsResponse carries RecordsIngested.
    /// </summary>
    public class WriteRecordsResponse : AmazonWebServiceResponse
    {
    }
}
