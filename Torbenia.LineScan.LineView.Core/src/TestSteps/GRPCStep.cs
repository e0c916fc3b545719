/*
 * Runs one unary gRPC call against the hub and checks fields of the reply against pass checks. The
 * constructor finds the client method by name, builds the request from configured string values,
 * and verifies that each check key names a property path on the return type, so a bad definition
 * fails at load time. RunStep invokes the method on a background task with a deadline. It reads
 * each checked field by following its dotted path through getProperty, optionally screens the
 * value with TestValueRegex, and hands it to the check. The step passes only if no exception
 * occurred and every check ends up passing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Grpc.Core;
using System.Diagnostics;
using System.Xml.Serialization;
using Torbenia.G3Ls.Rpc;
using Prism.Events;
using G3lsService=Torbenia.G3Ls.Rpc.G3lsService;
using Empty = Google.Protobuf.WellKnownTypes.Empty;
using System.Threading;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class GRPCStep : StepBase
    {
        /// <summary>
        /// HUB is the only target; ClientType and _grpcClient throw NotImplementedException for any
        /// other value.
        /// </summary>
        public enum GRPCTarget { HUB }

        /// <summary>
        /// Deadline in seconds for each call, from the element's Timeout attribute with a default
        /// of 65.
        /// </summary>
        private readonly int _timeout_s;
        private MethodInfo _gRPCMethod;
        private IG3lsHubGrpcClients _g3lsGrpcClients;
        private GRPCTarget _target;
        /// <summary>
        /// Request message built once in the constructor and reused unchanged on every run.
        /// </summary>
        object _request;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="element">XML Element from ini file</param>
        /// <param name="callName">gRPC Method to call</param>
        /// <param name="values">Name var values map to pass to object</param>
        /// <param name="checks">Dictionary of Check object from ini file</param>
        /// <param name="regex">Regex to test values of checks and determine if Pass</param>
        /// <param name="target">service target index from GRPCTarget enum</param>
        /// <param name="g3lsGrpcClients">G3ls grpc client (tightly dep, should use multi-inheritance interface to abstract type)</param>
        /// <param name="G3lsReportService">G3ls LineScan G3ls.Report Service (for later callback rpcs)</param>
        public GRPCStep(XElement element, string callName, Dictionary<string, GlobalParseString> values, Dictionary<string, PassCheck> checks, Regex regex, GRPCTarget target, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, IEventAggregator eventAggregator)
            : base(element, g3lsReportService, eventAggregator)
        {
            _timeout_s = Elements.GetAttribute<int>(element, "Timeout", 65);

            TestValueChecks = checks;
            TestValueRegex = regex;
            _g3lsGrpcClients = g3lsGrpcClients;
            _target = target;

            Type requestType = typeof(Empty);
            Type responseType = typeof(Empty);

            // Not saying this is terribly slow. But it does resolve this at runtime.
            MethodInfo[] matchingMethods = Array.FindAll(ClientType.GetMethods(), info => info.Name == callName && info.GetParameters().Length == 2);
            // Only two-parameter methods with the given name are considered. When exactly one
            // exists, its parameter types are used; otherwise the lookup below falls back to
            // (Empty, Empty) and throws unless such a method exists.
            if (matchingMethods.Length == 1)
            {
                requestType = matchingMethods[0].GetParameters()[0].ParameterType;
                responseType = matchingMethods[0].GetParameters()[1].ParameterType;
            }

            _gRPCMethod = ClientType.GetMethod(callName, new Type[] { requestType, responseType });
            if (_gRPCMethod == null)
            {
                throw new ArgumentException("RadarService.RaderServiceClient has no method \"" + callName + "\" with correct parameter types");
            }

            // The request type needs a public parameterless constructor, or
            // Activator.CreateInstance throws.
            _request = Activator.CreateInstance(requestType);
            foreach (KeyValuePair<string, GlobalParseString> item in values)
            {
                PropertyInfo nestedPropertyInfo = requestType.GetProperty(item.Key);
                // An empty key is allowed, and the null-conditional set skips it when no property
                // is found. Values are assigned as strings, so a named property must be of type
                // string or SetValue throws.
                if (nestedPropertyInfo != null || item.Key == "")
                {
                    nestedPropertyInfo?.SetValue(_request, item.Value.ToString());
                }
                else
                {
                    throw new ArgumentException(requestType.FullName + " has no property " + item.Key);
                }
            }

            // Check output
            Type returnType = _gRPCMethod.ReturnType;
            // Each check key is a dotted path such as "Status.Code", validated here so a misspelt
            // field is caught before any run.
            foreach (var item in checks)
            {
                if (!hasProperty(returnType, item.Key))
                {
                    throw new ArgumentException("Return from " + callName + " has no property \"" + item.Key + "\"");
                }
            }
        }

        /// <summary>
        /// Return the failure reason as a string
        /// </summary>
        public override string FailReason
        {
            get
            {
                if (_cancellationToken.IsCancellationRequested)
                {
                    return "Cancelled: Stop button pressed or LM unplugged";
                }

                return Passing ? null : "gRPC step failed.";
            }
        }

        /// <summary>
        /// Name of the call being performed.
        /// </summary>
        public string CallName { get { return _gRPCMethod.Name; } }

        /// <summary>
        /// set client type to a pre-determined value from GRPCTargets enum.
        /// </summary>
        public Type ClientType
        {
            get
            {
                switch (_target)
                {
                    case GRPCTarget.HUB: return typeof(G3lsService.G3lsServiceClient);
                    default:
                        throw new NotImplementedException("Unsupported target type");
                }
            }
        }

        /// <summary>
        /// Client object the gRPC call is invoked on: the hub at the address and port that the hub
        /// connection uses.
        /// </summary>
        private G3lsService.G3lsServiceClient _hubClient;
        /// <summary>
        /// Creates one client on an insecure channel to the hub address at port 8085 on first use,
        /// caches it in _hubClient and reuses it on later runs of this step.
        /// </summary>
        private object _grpcClient
        {
            get
            {
                switch (_target)
                {
                    case GRPCTarget.HUB: return _hubClient ?? (_hubClient = new G3lsService.G3lsServiceClient(new Channel(G3lsHubGrpcClientService.LINESCAN_HUB_IP + ":8085", ChannelCredentials.Insecure)));
                    default:
                        throw new NotImplementedException("Unsupported target type");
                }
            }
        }

        /// <summary>
        /// Returns category of all sub steps as a form of enum.
        /// </summary>
        public override IEnumerable<IStep> SubSteps
        {
            get
            {
                if (TestValueChecks != null)
                {
                    return TestValueChecks.Values;
                }
                else
                {
                    return new List<IStep>();
                }
            }
        }

        /// <summary>
        /// Reference to the generated test cases we wish to run.
        /// </summary>
        public Dictionary<string, PassCheck> TestValueChecks { get; set; }
        /// <summary>
        /// Regex rule for what values should be considered a sucessfull match.
        /// </summary>
        public Regex TestValueRegex { get; set; }

        //https://stackoverflow.com/questions/2310684/using-reflection-to-check-whether-any-properties-exist-in-c-sharp
        private bool hasProperty(Type type, string path)
        {
            // Walks a dotted path one segment at a time. For "Status.Code", index is 6, current is
            // "Status" and next is "Code", so the method recurses into the Status property's type.
            // With no dot, or a dot at position 0, the whole path is looked up as one name.
            int index = path.IndexOf('.');
            string current;
            string next;

            if (index < 1)
            {
                current = path;
                next = "";
            }
            else
            {
                current = path.Substring(0, index);
                next = path.Substring(index + 1);
            }
            PropertyInfo propertyInfo = type.GetProperty(current);

            // True only if every segment resolves; the recursion stops when next is empty.
            return (propertyInfo != null && (next == "" || hasProperty(propertyInfo.PropertyType, next)));
        }

        /// <summary>
        /// Splits the path the same way as hasProperty but reads values, recursing with each
        /// property's declared type and current value. It relies on the constructor having checked
        /// the path; a null value part-way along makes the next GetValue throw, which RunStep
        /// catches.
        /// </summary>
        private object getProperty(Type base_type, object base_obj, string path)
        {
            int index = path.IndexOf('.');
            string current;
            string next;

            if (index < 1)
            {
                current = path;
                next = "";
            }
            else
            {
                current = path.Substring(0, index);
                next = path.Substring(index + 1);
            }
            PropertyInfo propertyInfo = base_type.GetProperty(current);

            Type newType = propertyInfo.PropertyType;
            object newObject = propertyInfo.GetValue(base_obj);

            return (next != "") ? getProperty(newType, newObject, next) : newObject;
        }

        /// <summary>
        /// Runs the actual step passed in items that match Apply pass/fail checks if
        /// they match the step name.
        /// </summary>
        /// <returns></returns>
        protected override async Task<bool> RunStep()
        {
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, "Test Start!");
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, "Starting \"" + _gRPCMethod.Name + "\" call.");
            Status = TestStatus.Running;
            bool pass = true;

            // Checked before starting the call, although the call itself goes through this step's
            // own channel in _grpcClient rather than through _g3lsGrpcClients.
            if (!_g3lsGrpcClients.Connected)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Can not run gRPC test when board is not connected");
                Status = TestStatus.Failed;
                return false;
            }

            try
            {
                Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, "Running " + _gRPCMethod.Name + " on " + _target.ToString());
                object call_return_message = null;
                // When the token is already cancelled, Task.Run with that token would return a
                // cancelled task without running the delegate and the await would throw, so the
                // else branch makes the call without the token. In this branch the token only
                // stops the task from starting; a call already running is not aborted and ends at
                // its deadline.
                if (!_cancellationToken.IsCancellationRequested)
                {
                     await
                          Task.Run(() =>
                          {
                              Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, "Running in Async Task " + _gRPCMethod.Name + " on " + _target.ToString());
                              // Blocking unary call invoked by reflection with the request and
                              // CallOptions whose deadline is now plus _timeout_s; running it on a
                              // pool thread keeps the caller's thread free.
                              call_return_message = _gRPCMethod.Invoke(_grpcClient, new object[] { _request, default(Grpc.Core.CallOptions).WithDeadline(DateTime.UtcNow.AddSeconds(_timeout_s)) });
                              Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, "Running in Async Task " + _gRPCMethod.Name + " on " + _target.ToString() + "... done!");
                          }, _cancellationToken);
                }
                else
                {
                    await Task.Run(() =>
                    {
                        Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, "Running non-cancellable in Async Task " + _gRPCMethod.Name + " on " + _target.ToString());
                        call_return_message = _gRPCMethod.Invoke(_grpcClient, new object[] { _request, default(Grpc.Core.CallOptions).WithDeadline(DateTime.UtcNow.AddSeconds(_timeout_s)) });
                        Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, "Running non-cancellable in Async Task " + _gRPCMethod.Name + " on " + _target.ToString() + "... done!");
                    });
                }
                Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, "Running " + _gRPCMethod.Name + " on " + _target.ToString() + "... done!");

                // Each reply field is converted with ToString before the regex and the check see
                // it, so an int field holding 3 becomes "3".
                foreach (var item in TestValueChecks)
                {
                    string value = getProperty(_gRPCMethod.ReturnType, call_return_message, item.Key).ToString();
                    Match match = TestValueRegex?.Match(value);
                    // A null TestValueRegex means no screening, so every value goes to CheckToken.
                    // A value that fails the regex is never handed to its check and fails the
                    // step.
                    if (match == null || match.Success)
                    {
                        // pass holds only the latest check's result here; the sweep over Passing
                        // below is what combines all the checks.
                        pass = item.Value.CheckToken(NameSpace, value);
                    }
                    else
                    {
                        Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, "Regex mis-match while running gRPC: '" + value + "' does not match regex '" + TestValueRegex.ToString() + "'");
                        pass = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, "Exception while running gRPC: " + ex.Message);
                // MethodInfo.Invoke wraps exceptions thrown by the called method in
                // TargetInvocationException, so the inner message carries the actual RPC error.
                if (ex.InnerException != null && ex.InnerException.Message != "")
                {
                    Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, ex.InnerException.Message);
                }
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.LIFETIME, ex.StackTrace);
                pass = false;
            }

            // Any check whose Passing is false fails the step, even when the loop above ended with
            // pass set to true.
            if (TestValueChecks != null)
            {
                foreach (PassCheck check in TestValueChecks.Values)
                {
                    if (!check.Passing)
                    {
                        pass = false;
                        break;
                    }
                }
            }

            Status = pass ? TestStatus.Passed : TestStatus.Failed;
            return pass;
        }
    }
}
