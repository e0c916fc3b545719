using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Prism.Events;
using Torbenia.LineScan.LineView.Core.Events;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Text;
using System.Json;


namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    /// <summary>
    /// Runs an external program as a test step. Its standard output is either matched line by line
    /// against named checks or buffered as JSON text. Its exit code can also fail the step when
    /// IgnoreReturn is false.
    /// </summary>
    public class ExecutableStep : StepBase
    {
        private GlobalParseString _executable;
        private GlobalParseString _args;
        private bool _ignoreReturn = true;
        private int _retval;

        /// Attempt best effort to terminate a process. We don't want to orphan any child processes
        /// If the main process is running via a cmd/powershell script launched via Popen.
        /// main code originally copied from https://stackoverflow.com/questions/15281644/sending-ctrlc-to-an-external-process/15281700#15281700
        internal const int CTRL_C_EVENT = 0;
        internal const int CTRL_BREAK_EVENT = 1;

        [DllImport("kernel32.dll")]
        internal static extern bool GenerateConsoleCtrlEvent(uint dwCtrlEvent, int dwProcessGroupId);
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool AttachConsole(uint dwProcessId);
        [DllImport("kernel32.dll", SetLastError = true, ExactSpelling = true)]
        internal static extern bool FreeConsole();
        [DllImport("kernel32.dll")]
        private static extern bool SetConsoleCtrlHandler(ConsoleCtrlDelegate HandlerRoutine, bool Add);
        private delegate bool ConsoleCtrlDelegate(uint CtrlType);

        public bool IgnoreReturn
        {
            get { return _ignoreReturn; }
            set { _ignoreReturn = value; }
        }

        /// <summary>
        /// Matches output lines of the form "name, value". Group 1 is everything before the first
        /// comma. Group 2 is either the text between double quotes or the first run of
        /// non-whitespace. For example, "Voltage, 3.3" gives "Voltage" and "3.3", and "Id, "A B""
        /// gives "Id" and "A B". Lines with anything after the value do not match.
        /// </summary>
        public Regex TestValueRegex { get; set; } = new Regex(@"^([^,]*),\s*""?((?<="")[^""]*(?="")|(?<!"")[^\s]*(?!""))""?\s*$");
        private StringBuilder _output_string = new StringBuilder();

        /// <summary>
        /// Regular Ctor.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="executable">Globally parsed executable</param>
        /// <param name="args">Globally parsed arguments list</param>
        /// <param name="G3lsReportService">G3ls LinaScan G3ls.Report Service</param>
        public ExecutableStep(XElement element, GlobalParseString executable, GlobalParseString args, G3lsReportService g3lsReportService, IEventAggregator eventAggregator)
            : base(element, g3lsReportService, eventAggregator)
        {
            _executable = executable;
            _args = args;
        }

        /// <summary>
        /// In the case of a failure return count of failed test steps.
        /// </summary>
        public override string FailReason
        {
            get
            {
                // Cancellation is checked first, so a cancelled step reports the cancel rather
                // than a count of failed checks.
                if (_cancellationToken.IsCancellationRequested)
                {
                    return "Cancelled: Stop button pressed or LM unplugged";
                }

                if (Passing)
                {
                    return null;
                }

                // When there are no checks, or when the exit code alone caused the failure, this
                // reports 0 failed checks.
                int fail_count = 0;
                if (TestValueChecks != null)
                {
                    foreach (var check in TestValueChecks.Values)
                    {
                        if (!check.Passing)
                        {
                            fail_count++;
                        }
                    }
                }
                return $"{fail_count} checks for executable FAILED.";
            }
        }

        public bool ParseJSON { get; set; } = false;
        public bool SupportsKill { get; set; } = false;

        /// <summary>
        ///   List of dictionary against keys available from the output of the executable.
        /// </summary>
        public Dictionary<string, PassCheck> TestValueChecks { get; set; }

        /// <summary>
        ///  Return the last value from an external executable.
        /// </summary>
        public int ReturnVal { get { return _retval; } }

        public string Executable { get { return _executable; } }
        public string Arguments { get { return _args; } }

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
        /// Attempt best effort to terminate a process. 
        /// We don't want to orphan any child processes if the main process 
        /// as a script launched via Popen.
        /// main code originally copied from:
        /// https://stackoverflow.com/questions/15281644/sending-ctrlc-to-an-external-process/15281700#15281700
        /// </summary>
        /// <param name="fdwCtrlType"></param>
        private bool CtrlHandler(uint fdwCtrlType)
        {
            if (fdwCtrlType == CTRL_C_EVENT)
            {
                Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.LIFETIME, "ExecutableStep.CtrlHandler(): correctly ignored signal " + fdwCtrlType.ToString());
                return true;
            }
            Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.LIFETIME, "ExecutableStep.CtrlHandler(): received unexpected signal " + fdwCtrlType.ToString() + ", exiting");
            return false;
        }

        /// <summary>
        /// Runs an executable and returns its return code.
        /// </summary>
        /// <param name="executable">Path/Filename of executable to run</param>
        /// <param name="args">arguments to pass to process excecution</param>
        /// <returns>Process exit code.</returns>
        private async Task<int?> RunExecutable(string executable, string args)
        {
            var processinfo = new ProcessStartInfo();
            processinfo.CreateNoWindow = true;
            processinfo.RedirectStandardOutput = true;
            processinfo.RedirectStandardError = true;
            processinfo.RedirectStandardInput = true;
            processinfo.UseShellExecute = false;
            processinfo.Arguments = args;
            processinfo.FileName = executable;
            processinfo.WorkingDirectory = Settings.GlobalValues["ResultsFolder"];
            // Python children write stdout unbuffered, so each line reaches the output handlers as
            // it is printed rather than when the program exits.
            processinfo.EnvironmentVariables["PYTHONUNBUFFERED"] = "PYTHONUNBUFFERED";

            int retVal = -1;
            using (var executableStepProcess = new Process())
            {
                //----------------------
                // Registers a callback in case
                // of a cancellation request from
                // TasksOrSteps.
                //----------------------
                CancellationTokenRegistration reg = new CancellationTokenRegistration();
                // Registering on a token that is already cancelled runs the callback at once,
                // before the process has started. The step therefore runs without a cancel hook in
                // that case.
                if (!_cancellationToken.IsCancellationRequested)
                {
                    reg = _cancellationToken.Register(() =>
                    {
                        Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.LIFETIME, "Killing ExecutableStep: " + NameSpace);
                        // Attaching to the child's console lets a Ctrl+C to process group 0 reach
                        // every process on that console. This includes processes launched by a
                        // script, so they are asked to stop rather than being left running after a
                        // plain Kill.
                        if (executableStepProcess.HasExited == false && AttachConsole((uint)executableStepProcess.Id))
                        {
                            // Without this handler, the Ctrl+C sent to the shared console would
                            // also stop this process. One delegate serves both calls, so the
                            // removal matches the installed handler and it stays alive until then.
                            ConsoleCtrlDelegate ctrlHandler = CtrlHandler;
                            SetConsoleCtrlHandler(ctrlHandler, true);
                            try
                            {
                                // If the signal cannot be sent, the Win32 error is recorded and
                                // the process is killed outright.
                                if (!GenerateConsoleCtrlEvent(CTRL_C_EVENT, 0))
                                {
                                    retVal = Marshal.GetLastWin32Error();
                                    executableStepProcess?.Kill();
                                }
                                else
                                {
                                    // Give the signal a chance to propegate.
                                    System.Threading.Thread.Sleep(1);
                                }
                            }
                            catch
                            {
                                retVal = Marshal.GetLastWin32Error();
                                executableStepProcess?.Kill();
                            }
                            finally
                            {
                                // Runs on every path, so this process never stays attached to the
                                // child's console or keeps the handler installed.
                                SetConsoleCtrlHandler(ctrlHandler, false);
                                FreeConsole();
                            }
                            retVal = 0;
                        }
                        return;
                    });
                }

                executableStepProcess.StartInfo = processinfo;
                executableStepProcess.OutputDataReceived += (sender, e) =>
                {
                    if (e.Data != null)
                    {
                        StandardOutputHandler(e.Data);
                    }
                };
                executableStepProcess.ErrorDataReceived += (sender, e) =>
                {
                    if (e.Data != null)
                    {
                        StandardErrorHandler(e.Data);
                    }
                };
                
                try
                {
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, String.Format("Executing: '{0} {1}'", processinfo.FileName, processinfo.Arguments));
                    executableStepProcess.Start();
                    executableStepProcess.BeginOutputReadLine();
                    executableStepProcess.BeginErrorReadLine();
                    executableStepProcess.WaitForExit();
                    // Removes the cancel hook once the process has exited, so a later cancel does
                    // not touch the Process after the using block disposes it.
                    reg.Dispose();
                    retVal = executableStepProcess.ExitCode;
                }
                catch (System.Exception ex)
                {
                    Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, ex.Message);
                    // Null tells RunStep that the process failed to start or that waiting threw.
                    return null;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Runs the executable and evaluates the checks gathered from its output.
        /// </summary>
        /// <returns></returns>
        protected override async Task<bool> RunStep()
        {
            // Step { Executable, Arguments, Will Create Child Steps from Return value object}
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, "Test Start!");
            Status = TestStatus.Running;

            // The exit code only matters when IgnoreReturn is false. The checks were already
            // evaluated while output arrived, during the await.
            int? return_val = await RunExecutable(_executable, _args);
            bool pass = true;
            // Reset on every run. ReturnVal keeps a code only when a non-zero exit failed the
            // step.
            _retval = 0;

            if (return_val.HasValue)
            {
                if (return_val != 0 && !_ignoreReturn)
                {
                    Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, $"Program '{_executable} {_args}' exited with code: {return_val}");
                    pass = false;
                    _retval = (int)return_val;
                }
            }
            else
            {
                // The program never ran, so the step fails whatever IgnoreReturn says.
                pass = false;
            }

            // Any check left failing fails the whole step. A check whose name never appeared in
            // the output keeps whatever state it already had.
            if (TestValueChecks != null)
            {
                foreach (var dictCheck in TestValueChecks.Values)
                {
                    if (!dictCheck.Passing)
                    {
                        pass = false;
                        break;
                    }
                }
            }

            Status = pass ? TestStatus.Passed : TestStatus.Failed;
            return pass;
        }

        /// <summary>
        /// Handles the output from console of the executable run from \ref Run.
        /// It matches checks in the ini file and matches outputs from the 
        /// console. If the console reports a matching output as defined in the 
        /// ini file then that test passes or fails as the case may be.
        /// </summary>
        /// <param name="data"></param>
        protected virtual void CSVOutputHandler(string data)
        {
            // Called once per output line. A line that is not "name, value", or whose name has no
            // entry in TestValueChecks, is only logged.
            Console.WriteLine(data);
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, data);

            if (TestValueChecks != null)
            {
                Match match = TestValueRegex.Match(data);
                if (match.Success)
                {
                    string check_name = match.Groups[1].Value;
                    string check_value = match.Groups[2].Value;
                    // When the same name is printed again later, the check is evaluated again with
                    // the newer value.
                    TestValueChecks.TryGetValue(check_name, out PassCheck pass_check);

                    if (pass_check!=null)
                    {
                        if (pass_check.CheckToken(NameSpace, check_value))
                        {
                            Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, "Check: "+ check_name +" Passed");
                        }
                        else
                        {
                            Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, "Check: "+ check_name +" Error");
                        }
                    }
                }
            }
        }

        private void JSONOutputHandler(string data)
        {
            // In JSON mode, lines are only collected here. No check is evaluated per line.
            _output_string.AppendLine(data);
        }

        private void StandardOutputHandler(string data)
        {
            if (this.ParseJSON)
            {
                this.JSONOutputHandler(data);
            }
            else
            {
                this.CSVOutputHandler(data);
            }
        }

        private void OutputCloseHandler()
        {
            if (this.ParseJSON)
            {
                // The buffered text is wrapped in braces, so the program is expected to print
                // object members only. For example, the lines "a": 1, and "b": 2 become {"a": 1,
                // "b": 2}.
                JsonValue JSONobject = JsonValue.Parse("{" + _output_string.ToString() + "}");
            }
        }

        /// <summary>
        /// This handler is executed if the executable run in \ref Run has an error
        /// on its console.
        /// </summary>
        /// <param name="data"></param>
        protected virtual void StandardErrorHandler(string data)
        {
            Console.WriteLine(data);
            Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, data);
        }


        private static Task WaitForExitAsync(Process process)
        {
            return Task.Run(() => process.WaitForExit());
        }
    }
}
