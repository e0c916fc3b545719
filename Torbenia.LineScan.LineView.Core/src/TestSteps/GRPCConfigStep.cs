/*
 * Reads a configuration message from the hub over gRPC, changes the chosen properties and sends it
 * back, or builds a new message when no get call is named. The constructor finds the get and set
 * methods by reflection on ClientType. It takes the message type from the get method's return type
 * or from the set method's single parameter, and checks every configured key against that type, so
 * a bad step definition fails at load time. RunStep fetches or builds the message, turns each
 * configured string into the property's type through _get_parsed_object, and invokes the set
 * method on the hub client object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Reflection;
using Grpc.Core;
using Empty = Google.Protobuf.WellKnownTypes.Empty;
using System.Diagnostics;
using System.Xml.Serialization;
using Prism.Events;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.G3Ls.Rpc;
using System.Threading;
using G3lsService=Torbenia.G3Ls.Rpc.G3lsService;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class GRPCConfigStep : StepBase
    {
        /// <summary>
        /// HUB is the only target; the switches in ClientType and _grpcClient throw
        /// NotImplementedException for any other value.
        /// </summary>
        public enum GRPCTarget { HUB }

        /// <summary>
        /// Deadline in seconds for the get call, read from the element's Timeout attribute with a
        /// default of 65.
        /// </summary>
        private readonly int _timeout_s;
        private IG3lsHubGrpcClients _g3lsGrpcClients;
        private GRPCTarget _target;
        /// <summary>
        /// Maps a property name to its unparsed value; an empty-string key stands for the whole
        /// message rather than one property.
        /// </summary>
        private Dictionary<string, GlobalParseString> _newProps = new Dictionary<string, GlobalParseString>();
        /// <summary>
        /// Null when no get call was given; RunStep then starts from a new message made with the
        /// parameterless constructor.
        /// </summary>
        private MethodInfo _getMethod;
        private MethodInfo _setMethod;

        public Dictionary<string, GlobalParseString> NewProps
        {
            get { return _newProps; }
            set { _newProps = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="element">XML Element From ini file</param>
        /// <param name="getcall">get object bytes</param>
        /// <param name="setcall">set object bytes</param>
        /// <param name="target">service target index from GRPCTarget enum</param>
        /// <param name="g3lsGrpcClients">G3ls grpc client (tightly dep, should use multi-inheritance interface to abstract type)</param>
        /// <param name="G3lsReportService">G3ls LineScan G3lsReport Service</param>
        public GRPCConfigStep(XElement element, string getCall, string setCall, Dictionary<string, GlobalParseString> values, GRPCTarget target, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator)
            : base(element, g3lsReportService, eventAggregator)
        {
            _timeout_s = Elements.GetAttribute<int>(element, "Timeout", 65);
            _g3lsGrpcClients = g3lsGrpcClients;
            _target = target;

            // Without a set call nothing can be sent, so construction stops here.
            if (setCall == null)
            {
                throw new NotImplementedException("Must have a call to send new data.");
            }

            Type messageType;

            MethodInfo getRequestMethodInfo;
            if (getCall != null)
            {
                // The get method must take (Empty, CallOptions), and its return type decides which
                // message type the set call and the property names are checked against.
                getRequestMethodInfo = ClientType.GetMethod(getCall, new Type[] { typeof(Empty), typeof(Grpc.Core.CallOptions) });
                if (getRequestMethodInfo == null)
                {
                    throw new ArgumentException(ClientType.FullName + " has no method \"" + getCall + "\" with correct parameter types");
                }
                messageType = getRequestMethodInfo.ReturnType;
            }
            else
            {
                getRequestMethodInfo = null;
                // With no get call the message type comes from the set method itself, so exactly
                // one public method named setCall with a single parameter must exist.
                MethodInfo[] setRequestMethod = Array.FindAll(ClientType.GetMethods(), info =>
                    info.Name == setCall && info.GetParameters().Length == 1);
                if (setRequestMethod.Length != 1)
                {
                    throw new InvalidOperationException("Internal error");
                }
                messageType = setRequestMethod[0].GetParameters()[0].ParameterType;
            }

            // Looked up again by exact parameter type, so on the get path a set method taking a
            // different type than the get returns is rejected here.
            MethodInfo setRequestMethodInfo = ClientType.GetMethod(setCall, new Type[] { messageType });
            if (setRequestMethodInfo == null)
            {
                throw new ArgumentException(ClientType.FullName + " has no method \"" + setCall + "\" with parameter " + messageType.FullName);
            }

            foreach (KeyValuePair<string, GlobalParseString> kvp in values)
            {
                // An empty key skips the property check because RunStep uses it to replace the
                // whole message with a parsed value of the message type.
                if (messageType.GetProperty(kvp.Key) != null || kvp.Key == "")
                {
                    _newProps.Add(kvp.Key, kvp.Value);
                }
                else
                {
                    throw new ArgumentException(messageType.FullName + " has no property " + kvp.Key);
                }
            }


            _getMethod = getRequestMethodInfo;
            _setMethod = setRequestMethodInfo;
        }

        /// <summary>
        /// REason for The test Failing.
        /// </summary>
        public override string FailReason
        {
            get
            {
                if (_cancellationToken.IsCancellationRequested)
                {
                    return "Cancelled: Stop button pressed or LM unplugged";
                }

                return Passing ? null : "gRPC Configuration failed";
            }
        }

        /// <summary>
        /// Value of client type, where to send the gRPC call.
        /// </summary>
        public Type ClientType
        {
            get
            {
                switch (_target)
                {
                    case GRPCTarget.HUB: return typeof(G3LS_Plugin.IG3lsHubMethods);
                    default:
                        throw new NotImplementedException("Unsupported target type");
                }
            }
        }

        /// <summary>
        /// The client type is the thing that instantiates the call and sends it.
        /// aka the thing that takes the call to methods action on a proto buffer object/tests.
        /// </summary>
        private object _grpcClient
        {
            get
            {
                switch (_target)
                {
                    case GRPCTarget.HUB: return _g3lsGrpcClients.HubInterface;
                    default:
                        throw new NotImplementedException("Unsupported target type");
                }
            }
        }

        /// <summary>
        /// Step specific sub steps. (NONE FOR THIS STEP)
        /// </summary>
        public override IEnumerable<IStep> SubSteps
        {
            get
            {
                return new List<IStep>();
            }
        }

        /// <summary>
        /// Turns a configured string into an object of the given type. A public static
        /// Parse(string) is used first when the type has one, so for int the text "42" becomes 42
        /// through int.Parse. Otherwise enums go through Enum.Parse, strings pass through, and
        /// protobuf Timestamps are read as a DateTime. Any other type throws, and RunStep reports
        /// that as a failure.
        /// </summary>
        private object _get_parsed_object(Type type, GlobalParseString item)
        {
            object value;
            // different types of parsing.
            var item_type_parse_method = type.GetMethod("Parse", new Type[] { typeof(string) });
            if (item_type_parse_method == null)
            {
                if (type.IsEnum)
                {
                    value = Enum.Parse(type, item);
                }
                else if (type == typeof(string))
                {
                    value = (string)item;
                }
                else if (type == typeof(Google.Protobuf.WellKnownTypes.Timestamp))
                {
                    // Timestamp.FromDateTime accepts only UTC DateTime values, hence
                    // ToUniversalTime before wrapping.
                    value = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(DateTime.Parse(item).ToUniversalTime());
                }
                else
                {
                    throw new InvalidOperationException("Type does not have parser from string");
                }
            }
            else
            {
                value = item_type_parse_method.Invoke(null, new object[] { item });
            }
            return value;
        }

        protected override Task<bool> RunStep()
        {
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, "GRPC Config Test Start!");
            Status = TestStatus.Running;
            bool pass = true;

            // Checked before any reflection call, so an unplugged board fails at once with a clear
            // log line.
            if (!_g3lsGrpcClients.Connected)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Can not run gRPC test when board is not connected");
                Status = TestStatus.Failed;
                return Task.FromResult(false);
            }

            try
            {
                Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, "Running ... config " + _target.ToString());
                // The set method's parameter type is used both to build the message and to look up
                // properties; on the get path the constructor made it equal to the get method's
                // return type.
                Type new_setting_type = _setMethod.GetParameters()[0].ParameterType;
                // Either fetches the current settings with a deadline of now plus _timeout_s, so
                // fields not configured keep the board's values, or builds an empty message whose
                // fields stay at their defaults.
                var new_setting_obj = _getMethod != null ? _getMethod.Invoke(_grpcClient, new object[] { new Empty(), default(Grpc.Core.CallOptions).WithDeadline(DateTime.UtcNow.AddSeconds(_timeout_s)) }) : new_setting_type.GetConstructor(new Type[0]).Invoke(new object[0]);

                // assign new properties to bytes obj
                foreach (KeyValuePair<string, GlobalParseString> kvp in _newProps)
                {
                    // An empty key replaces the whole object, so property values set on the old
                    // object earlier in this loop are lost with it.
                    if (kvp.Key == "")
                    {
                        new_setting_obj = _get_parsed_object(new_setting_type, kvp.Value);
                    }
                    else
                    {
                        var nestedPropertyInfo = new_setting_type.GetProperty(kvp.Key);
                        nestedPropertyInfo.GetSetMethod().Invoke(new_setting_obj, new object[] { _get_parsed_object(nestedPropertyInfo.PropertyType, kvp.Value) });
                    }
                }

                // Only the message is passed here, with no CallOptions.
                _setMethod.Invoke(_grpcClient, new object[] { new_setting_obj });
            }
            catch (Exception ex)
            {
                // Parsing, reflection and RPC errors all end here and become a failed step rather
                // than an exception for the caller.
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, "Exception while running gRPC Config: " + ex.Message);
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, ex.StackTrace);
                pass = false;
            }

            Status = pass ? TestStatus.Passed : TestStatus.Failed;
            return Task.FromResult(pass);
        }
    }
}
