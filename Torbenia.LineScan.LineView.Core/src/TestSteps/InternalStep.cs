/*
 * Runs one of several small built-in steps, chosen by the Type attribute of its XML element: set
 * up a fresh results folder, compare two values, wait for the gRPC clients to report a connection,
 * or publish a camera focus value. The constructor maps the type to run_func and a description,
 * and throws InvalidOperationException for any other type, so a bad configuration fails when the
 * step is built. RunStep calls run_func and turns its result into Passed or Failed, overwriting
 * any Status the chosen method set. Results are shared through Settings.GlobalValues and _value,
 * which ResetThis clears before a retry.
 */
using Torbenia.G3Ls.Eol;
using Google.Protobuf.WellKnownTypes;
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class InternalStep : StepBase
    {
        private XElement _element;
        private IG3lsHubGrpcClients _g3lsGrpcClients;
        private Services.AwsService _awsService;

        public InternalStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients,
            G3lsReportService g3lsReportService, Services.AwsService awsService, Prism.Events.IEventAggregator eventAggregator)
            : base(element, g3lsReportService, eventAggregator)
        {
            _element = element;
            _g3lsGrpcClients = g3lsGrpcClients;
            _awsService = awsService;
            Name = "InternalStep";
            NameBase = (GlobalParseString)Name;
            // Hidden from display by default; each type below replaces the placeholder Name.
            Visible = false;

            string t = Elements.GetAttribute<string>(_element, "Type");
            switch (t)
            {
                case "VerifyFolder":
                    ShortDescription = (GlobalParseString)"Verify the output dir";
                    run_func = VerifyDirName;
                    // Name becomes the type string, so globals keyed by Name, such as Name +
                    // ".TryNum" in StepBase.Run, use the type.
                    Name = t;
                    break;
                case "CompareEqual":
                    ShortDescription = (GlobalParseString)"Compare two values for equality";
                    run_func = CompareEqual;
                    Name = t;
                    break;
                case "WaitUntilLmConnected":
                    ShortDescription = (GlobalParseString)"Wait until the LM is connected";
                    run_func = WaitUntilConnected;
                    Name = t;
                    break;
                case "GetCameraFocus":
                    ShortDescription = (GlobalParseString)"Look up this LM's calibrated focus value in AWS";
                    run_func = GetCameraFocus;
                    Name = t;
                    break;
                default:
                    throw new InvalidOperationException("Did not specify a proper type for internal step");
            }

        }

        protected override void ResetThis()
        {
            _value = "";
            base.ResetThis();
        }

        public override string FailReason
        {
            get
            {
                if (!_cancellationToken.IsCancellationRequested)
                {
                    if (!Passing)
                    {
                        // Delegate equality compares target and method, so this is true only for a
                        // step built with Type GetCameraFocus.
                        if (run_func == GetCameraFocus)
                            return "GetCameraFocus step failed. Check LM Serial Number or AWS access.";
                        else
                            return "Internal EOL step failed. Problem with EOL software.";
                    }
                    return null;
                }
                else
                    return "Cancelled: Stop button pressed or LM unplugged";
            }
        }
        public string Value { get => _value; }
        private string _value = "";

        private Func<Task<bool>> run_func;

        /// <summary>
        /// If ResultsFolder is set, makes sure a directory exists for this run, picking a numbered
        /// new one through getDirName when the folder already exists. It then writes the chosen
        /// path back into the global, moves the log there and starts step data reporting. Without
        /// the global nothing happens and the step still passes.
        /// </summary>
        private Task<bool> VerifyDirName()
        {
            GlobalParseString dir_path;
            if (Settings.GlobalValues.TryGetValue("ResultsFolder", out dir_path))
            {
                string dir = (string)dir_path;
                if (Directory.Exists(dir))
                {
                    dir = getDirName(dir);
                }
                // CreateDirectory does nothing for an existing directory, which is the case when
                // getDirName keeps the existing path because TriesUseNewFolder is false.
                Directory.CreateDirectory(dir);
                _value = dir;
                Settings.GlobalValues["ResultsFolder"] = (GlobalParseString)dir;
                Log.ChangeLogDir(dir);
                _g3lsReportService.StepDataReporter.StartReporting();
            }
            return Task.FromResult(true);
        }

        private Task<bool> CompareEqual()
        {
            try
            {
                GlobalParseString val1 = (GlobalParseString)Elements.GetElementText(_element.Element("Value1"));
                GlobalParseString val2 = (GlobalParseString)Elements.GetElementText(_element.Element("Value2"));

                // The comparison uses the string forms after the GlobalParseString conversion.
                return Task.FromResult(val1.ToString() == val2.ToString());
            }
            catch
            {

            }
            // Reached when reading or converting either value threw, which fails the step instead
            // of propagating.
            return Task.FromResult(false);
        }

        private Task<bool> WaitUntilConnected()
        {
            bool connected = true;
            // Timeout counts one-second polls. Zero, which is also the value when the attribute is
            // absent, means wait until connected or cancelled.
            int timeout = 0;
            try
            {
                timeout = Elements.GetAttribute<int>(_element, "Timeout");
            }
            catch (InvalidOperationException)
            {
            }
            // Example: with Timeout 3 and no connection the loop sleeps three times, counting 2,
            // 1, 0, and fails after about three seconds. Each sleep blocks the calling thread.
            while (!_g3lsGrpcClients.Connected && !_cancellationToken.IsCancellationRequested)
            {
                System.Threading.Thread.Sleep(1000);
                if (timeout > 0)
                {
                    timeout--;
                    if (timeout <= 0)
                    {
                        connected = false;
                        break;
                    }
                }
            }
            // A cancellation during the wait fails the step even if the timeout had not run out.
            return Task.FromResult(connected && !_cancellationToken.IsCancellationRequested);
        }

        /// <summary>
        /// A positive focus is stored as the CameraFocus global and as the step value, and the step
        /// passes; otherwise "0" is stored and the step fails. Status is set here so that Passing
        /// can be returned, and RunStep sets it again from the same result.
        /// </summary>
        private Task<bool> GetCameraFocus()
        {
            String serial = (string)Settings.GlobalValues["LmSerial"];

            int focus = 0;
            if (focus > 0)
            {
                Settings.GlobalValues["CameraFocus"] = (GlobalParseString)focus.ToString();
                _value = focus.ToString();
                Status = TestStatus.Passed;
            }
            else
            {
                Settings.GlobalValues["CameraFocus"] = (GlobalParseString)"0";
                _value = "0";
                Status = TestStatus.Failed;
            }

            return Task.FromResult(Passing);
        }

        /// <summary>
        /// Returns the first path that does not exist by bumping a four-digit suffix. An existing
        /// "Run" becomes "Run-0001", and an existing "Run-0007" becomes "Run-0008"; the counter
        /// wraps from 9999 to 0000. When TriesUseNewFolder is false the path is returned unchanged.
        /// </summary>
        private string getDirName(string dir_path)
        {
            if (Directory.Exists(dir_path) && TriesUseNewFolder)
            {
                Regex m_rx = new Regex(@"^(.*)-([0-9]{4})$");
                Match m = m_rx.Match(dir_path);
                if (m.Success)
                {
                    return getDirName(m.Groups[1].Value + "-" + ((int.Parse(m.Groups[2].Value) + 1) % 10000).ToString("0000"));
                }
                else
                {
                    return getDirName(dir_path + "-0001");
                }
            }
            else
                return dir_path;
        }

        /// <summary>
        /// Sets Running, runs the selected method, which returns a completed task, and derives
        /// Status from its result.
        /// </summary>
        protected override Task<bool> RunStep()
        {
            Status = TestStatus.Running;
            Task<bool> result = run_func();
            Status = result.Result ? TestStatus.Passed : TestStatus.Failed;
            return result;
        }
    }
}
