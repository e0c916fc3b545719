/*
 * Copies the hub's current-boot journal to the PC in two forms: the full log and one filtered to
 * priority err and above. journalctl writes both files on the hub over SSH, SFTP downloads them
 * into the results folder, and SSH then deletes the hub's copies. Before any network work, the
 * BootFailuresLocalLogPath global is set to the local filtered file, which CheckBootFailuresStep
 * reads next. Each stage opens its own connection from one shared ConnectionInfo, and any
 * exception inside the try is logged and fails the step.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Renci.SshNet;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class TransferBootLogsStep : StepBase
    {
        private XElement _element;
        private IG3lsHubGrpcClients _g3lsGrpcClients;
        private Services.AwsService _awsService;

        public TransferBootLogsStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients,
            G3lsReportService g3lsReportService, Services.AwsService awsService, Prism.Events.IEventAggregator eventAggregator)
            : base(element, g3lsReportService, eventAggregator)
        {
            _element = element;
            _g3lsGrpcClients = g3lsGrpcClients;
            _awsService = awsService;
            this.Name = "Transfer Boot Logs";
            this.NameBase = (GlobalParseString)Name;
            this.Visible = true;
            this.ShortDescription = (GlobalParseString)"Transfer Hub boot logs to PC the PC via SSH (SFTP)";

            run_func = TransferHubBootLogsToPc;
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
                        return "Transfering boot logs from hub failed.";
                    return null;
                }
                else
                    return "Cancelled: Stop button pressed or Hub unplugged";
            }
        }
        public string Value { get => _value; }
        private string _value = "";

        private Func<Task<bool>> run_func;

        private Task<bool> TransferHubBootLogsToPc()
        {
            string bootFailuresHubLogPath = "/home/torbenia/boot-logs/"; 
            // Both names carry a local-time yyyyMMdd-HHmmss prefix, so later runs do not overwrite
            // earlier files; the "all" and "failure" suffixes tell the two logs apart.
            string bootFailuresHubLogFilename = string.Format("{0:yyyyMMdd-HHmmss}-all-boot.log", DateTime.Now);
            string bootFailuresHubLogFilepath = bootFailuresHubLogPath + "/" + bootFailuresHubLogFilename;

            string bootFailuresHubLogPrioritizedFilename = string.Format("{0:yyyyMMdd-HHmmss}-failure-boot.log", DateTime.Now);
            string bootFailuresHubLogPrioritizedFilepath = bootFailuresHubLogPath + "/" + bootFailuresHubLogPrioritizedFilename;
            // The local copies keep the hub file names inside ResultsFolder, which the
            // VerifyFolder internal step sets up.
            string bootFailuresLocalLogPath = Path.Combine((string)Settings.GlobalValues["ResultsFolder"], bootFailuresHubLogFilename);
            string bootFailuresLocalLogPrioritizedPath = Path.Combine((string)Settings.GlobalValues["ResultsFolder"], bootFailuresHubLogPrioritizedFilename);
            // Offers both password and private-key authentication. PrivateKeyFile reads rsa.key
            // relative to the working directory here, before the try, so a missing key file throws
            // out of this method instead of being logged.
            ConnectionInfo sshConnInfo = new ConnectionInfo(G3lsHubGrpcClientService.LINESCAN_HUB_IP, "root", 
                new PasswordAuthenticationMethod("root", "<ssh-password>"), new PrivateKeyAuthenticationMethod("root", new PrivateKeyFile("rsa.key")));
            // Limits how long establishing each connection may take.
            sshConnInfo.Timeout = TimeSpan.FromSeconds(60);
            // The global is set before the transfer, so if the transfer fails, the check step
            // still reads this path and fails on the missing file.
            try
            {
                // update initial value
                Settings.GlobalValues["BootFailuresLocalLogPath"] = (GlobalParseString)bootFailuresLocalLogPrioritizedPath;

                // Execute commands over SSH
                using (SshClient sshClient = new SshClient(sshConnInfo))
                {
                    sshClient.Connect();
                    using (var cmd = sshClient.CreateCommand($"mkdir -p /home/torbenia/boot-logs/"))
                    {
                        // mkdir -p also succeeds when the folder already exists.
                        cmd.Execute();
                    }
                    // -b limits output to the current boot and -x adds explanatory text; -p 3 in
                    // the next command keeps only err, crit, alert and emerg entries. Execute
                    // waits for each command to finish before the next one runs.
                    using (var cmd = sshClient.CreateCommand(@"journalctl -xb > " + bootFailuresHubLogFilepath))
                    {
                        cmd.Execute();
                    }
                    using (var cmd = sshClient.CreateCommand(@"journalctl -p 3 -xb > " + bootFailuresHubLogPrioritizedFilepath))
                    {
                        cmd.Execute();
                    }
                    sshClient.Disconnect();
                }
                // Download logs over SFTP
                using (SftpClient sftpClient = new SftpClient(sshConnInfo))
                {
                    sftpClient.Connect();
                    // Download the logs to the results folder
                    sftpClient.ChangeDirectory("/home/torbenia/boot-logs");
                    // File.Create truncates any existing local file. The remote paths are
                    // absolute, so the directory change above does not affect them.
                    using (Stream fileStream = File.Create(bootFailuresLocalLogPath))
                    {
                        sftpClient.DownloadFile(bootFailuresHubLogFilepath, fileStream);
                    }
                    using (Stream fileStream = File.Create(bootFailuresLocalLogPrioritizedPath))
                    {
                        sftpClient.DownloadFile(bootFailuresHubLogPrioritizedFilepath, fileStream);
                    }

                    sftpClient.Disconnect();
                }
                // delete log files
                using (SshClient sshClient = new SshClient(sshConnInfo))
                {
                    sshClient.Connect();
                    // Removes every file in the hub's log folder, not only the two from this run,
                    // so files left by earlier failed runs are cleared too.
                    using (var cmd = sshClient.CreateCommand($"rm /home/torbenia/boot-logs/*"))
                    {
                        cmd.Execute();
                    }
                    sshClient.Disconnect();
                }
                // Notes lists both hub paths and both local paths, and Run copies it into the
                // report result.
                Notes = "Successfully transfered " + bootFailuresHubLogPrioritizedFilepath + " and " + bootFailuresHubLogFilepath +
                    " to " + bootFailuresLocalLogPrioritizedPath + " and " + bootFailuresLocalLogPath;
            }
            catch (Exception e)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Error attempting to transfer boot logs to PC: " + e.Message);
                return Task.FromResult(false);
            }
            return Task.FromResult(true);
        }

        protected override Task<bool> RunStep()
        {
            Status = TestStatus.Running;
            Task<bool> result = run_func();
            Status = result.Result ? TestStatus.Passed : TestStatus.Failed;
            return result;
        }
    }
}
