/*
 * Collects backed-up calibrations from three places and shows them in a three-step restore
 * stepper. The steps are choose a calibration, confirm it, and show the results. Each navigation
 * to the view calls UpdateBackedUpCalibrations, which joins three sources into two lists and
 * passes them to the selection step: the scanned backup folder, the active PC backup read through
 * the hub client, and, when the hub is connected, its live calibration. Folder scanning parses
 * each subdirectory's calibration, pre-calibration and manufacturing files, trying binary files
 * before JSON and each request wrapper before the bare message. The constructor does not call
 * UpdateCallbackActions, so the sub steps get their exit, back and forward actions only once that
 * method is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Commands;
using Prism.Events;
using MaterialDesignExtensions.Controls;
using MaterialDesignExtensions.Model;
using Torbenia.G3Ls;
using Google.Protobuf;
using Torbenia.LineScan.LineView.Core.Services;
using System.Windows;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views;
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views.RestoreCalibration;
using static Torbenia.LineScan.LineView.Core.Log;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    #region ====== Restore Calibration Stepper View Model ======

    /// <summary>
    /// Defines a view model for the stepper for restoring a backed-up calibration of the G3LS system.
    /// </summary>
    /// <remarks>
    /// This class design follows the approach of providing a data-bind point for a stepper control.  The apprach
    /// taken allows the stepper state to be bound to a state machine view model.
    /// </remarks>
    internal class RestoreCalibrationStepperViewModel : BindableBase, INavigationAware
    {


        #region INavigationAware Implementation

        /// <summary>
        /// View has been navigated to
        /// </summary>
        /// <param name="navigationContext"></param>
        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, "Navigated to Restore Calibration History View");

            // The backup list is rebuilt from disk and the hub on every navigation here, so it
            // shows the files and connection state as they are at that moment.
            UpdateBackedUpCalibrations();
        }


        /// <summary>
        /// Does the navigation target?
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for every navigation to the view
            // instead of creating a new view model.
            return true;
        }


        /// <summary>
        /// Navigated from view
        /// </summary>
        /// <param name="navigationContext"></param>
        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
            Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, "Navigated from Calibration History Stepper View");
        }

        #endregion

        /// <summary>
        /// These titles are the first-level step headers built by Steps, in the order selection,
        /// confirmation, results.
        /// </summary>
        public string DisplayBackedUpCalibrationTitle => "Calibration Selection";

        public string ConfirmRestoreCalibrationTitle => "Confirmation";

        public string ResultsRestoreCalibrationTitle => "Results";

        /// <summary>
        /// Each read builds new Step and header objects, but the Content of every step is one of
        /// the same three sub-step view models made in the constructor, so state kept in them
        /// survives rebinding.
        /// </summary>
        public IEnumerable<IStep> Steps =>
            new List<IStep>
            {
                new Step
                {
                    Header = new StepTitleHeader { FirstLevelTitle = DisplayBackedUpCalibrationTitle },
                    Content = _displayBackedUpCalibrationsStepViewModel
                },
                new Step
                {
                    Header = new StepTitleHeader { FirstLevelTitle = ConfirmRestoreCalibrationTitle},
                    Content = _confirmRestoreCalibrationStepViewModel
                },
                new Step
                {
                    Header = new StepTitleHeader { FirstLevelTitle = ResultsRestoreCalibrationTitle },
                    Content = _resultsRestoreCalibrationStepViewModel
                }
            };

        /// <summary>
        /// Only the selection step is told it has been entered; moving to the confirmation or
        /// results step logs the arguments and does nothing else.
        /// </summary>
        public void ActiveStepChanged(object sender, ActiveStepChangedEventArgs args)
        {
            Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, $"Args: {args}");

            // This is a reference comparison against the selection sub view model, which works
            // because Steps always uses that same instance as the step content.
            if (args.Step.Content == _displayBackedUpCalibrationsStepViewModel)
            {
                Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, $"Args: {args}");
                _displayBackedUpCalibrationsStepViewModel.StepEntered();
            }
        }


        /// <summary>
        /// Must be called after the action fields are set, since each UpdateCallbacks call receives
        /// the delegate instances the fields hold at that moment. Delegates are immutable, so a
        /// later += on a field makes a new instance the sub steps never see until this method runs
        /// again.
        /// </summary>
        public void UpdateCallbackActions()
        {
            // The selection step gets exit and forward only, and the confirmation step gets exit,
            // back and forward.
            _displayBackedUpCalibrationsStepViewModel.UpdateCallbacks(RestoreCalibrationExit, RestoreCalibrationNavigatgeForward);
            _confirmRestoreCalibrationStepViewModel.UpdateCallbacks(RestoreCalibrationExit, RestoreCalibrationNavigatgeBack, RestoreCalibrationNavigatgeForward);
            // The results step can only leave the stepper, not move between steps.
            _resultsRestoreCalibrationStepViewModel.UpdateCallbacks(RestoreCalibrationExit);
        }
        

        #region Constructor & Private Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="regionManager"></param>
        /// <param name="ea"></param>
        /// <param name="grpcService"></param>
        /// <param name="awsService"></param>
        public RestoreCalibrationStepperViewModel(IRegionManager regionManager, IEventAggregator ea, IG3lsHubGrpcClients grpcService, AwsService awsService)
        {
            _regionManager = regionManager;
            _grpcService = grpcService;

            // Exit is the only action assigned here, so invoking it from any step navigates back
            // to the calibration splash screen.
            RestoreCalibrationExit += HandleExitRestoreCalibration;

            // All three sub steps share the same event aggregator and hub client given to this
            // stepper; the event aggregator itself is not kept in a field here.
            _displayBackedUpCalibrationsStepViewModel = new DisplayBackedUpCalibrationsStepViewModel(ea, grpcService);

            _confirmRestoreCalibrationStepViewModel = new ConfirmRestoreCalibrationStepViewModel(ea, grpcService);

            _resultsRestoreCalibrationStepViewModel = new ResultsRestoreCalibrationStepViewModel(ea, grpcService);

            Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, $"Calibration History Stepper View Model constructed");
        }


        /// <summary>
        /// Handles the exit restore calibration action
        /// </summary>
        private void HandleExitRestoreCalibration()
        {
            // Replaces the content of the main calibration region, which takes the user out of the
            // restore stepper.
            _regionManager.RequestNavigate("MainCalibrationRegion", "CalibrationSplashScreen");
        }


        /// <summary>
        /// Each immediate subdirectory of the backup folder stands for one backup, and at most one
        /// entry is made per subdirectory. A missing folder gives an empty list rather than an
        /// error.
        /// </summary>
        private List<BackupCalibrationInfo> GetPcCalibrationsFromBackupFolder()
        {
            List<BackupCalibrationInfo> calibrationInfoList = new List<BackupCalibrationInfo>();

            // Base Directory
            string calBackupDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "EltaZa", "G3LS", "Calibration", "MatCalUploadBackup");

            // Directory exists check
            if (!Directory.Exists(calBackupDataDirectory))
            {
                Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, $"Failed to find any calibration files at {calBackupDataDirectory}");
                // The caller still adds the active PC backup at the front, so an empty list here
                // still gives one PC entry.
                return calibrationInfoList;
            }

            
            // Iterate through all sub-directories
            foreach (string calBackupSubDirectory in Directory.GetDirectories(calBackupDataDirectory))
            {
                // Create calData variables
                CalibrationData calData = new CalibrationData();
                // These defaults stand in when a subdirectory has no pre-calibration or
                // manufacturing file of either format.
                PreCalibrationData preCalData = new PreCalibrationData();
                ManufacturingInfo manufacturingInfo = new ManufacturingInfo();

                // Search for system calibration file -> calData
                string[] calDataFiles;
                string[] preCalDataFiles;
                string[] manufacturingInfoFiles;

                // Calibration Data
                calDataFiles = Directory.GetFiles(calBackupSubDirectory, "*SystemCalibration.bin");
                // Search through all files if multiple exist.
                if (calDataFiles.Length > 0)
                {
                    // Parse file names
                    foreach (string dataFile in calDataFiles)
                    {
                        // Files are tried in the order Directory.GetFiles returns them; the first
                        // that parses to a non-null result ends the loop, and one that throws or
                        // gives null moves on to the next.
                        try
                        {
                            calData = ParseBinarySystemCalibrationFile(dataFile);
                        }
                        catch (Exception ex)
                        {
                            Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, $"Failed to parse {dataFile}: {ex.Message}");
                            continue;
                        }

                        // ParseBinaryFile gives null instead of throwing when a file is missing or
                        // fails both parse attempts, so this check is what lets the loop go on to
                        // another file.
                        if (calData == null)
                        {
                            calData = new CalibrationData();
                            continue;
                        }

                        // We found a file
                        break;
                    }
                }
                else
                {
                    // JSON files are looked at only when there is no binary calibration file at
                    // all; if binary files exist but none parses, the JSON files in the same
                    // folder are not tried.
                    string[] calDataJsonFiles = Directory.GetFiles(calBackupSubDirectory, "*SystemCalibration.json");
                    if (calDataFiles.Length == 0)
                    {
                        foreach (string calDataFile in calDataJsonFiles)
                        {
                            try
                            {
                                calData = ParseJsonSystemCalibrationFile(calDataFile);
                            }
                            catch (Exception ex)
                            {
                                Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, $"Failed to parse {calDataFile}: {ex.Message}");
                                continue;
                            }
                            break;
                        }
                    }
                }

                // Check date -> skip if invalid
                if (calData?.CalibrationDate == null)
                {
                    // The null-conditional also covers a JSON request whose CalibrationData field
                    // was absent, which makes calData null; such a backup, like one without a
                    // date, is logged and left out.
                    Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, "Calibration file at " + calBackupSubDirectory + " has invalid DateTime");
                    continue;
                }

                // Update calibration data in order to fill in the depricated cal data
                G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref calData);

                // PreCal Data
                preCalData = new PreCalibrationData();
                // Pre-calibration files follow the same binary-then-JSON order, but a missing or
                // unreadable one does not drop the backup.
                preCalDataFiles = Directory.GetFiles(calBackupSubDirectory, "*PreCalibration.bin");

                // Search through all files if multiple exist.
                if (preCalDataFiles.Length > 0)
                {
                    // Parse file names
                    foreach (string preCalDataFile in preCalDataFiles)
                    {
                        try
                        {
                            // ParseBinaryFile reports failure by returning null rather than
                            // throwing, so this loop stops at the first binary file and preCalData
                            // can end up null.
                            preCalData = ParseBinaryPreCalibrationFile(preCalDataFile);
                        }
                        catch (Exception ex)
                        {
                            Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, $"Failed to parse {preCalDataFile}: {ex.Message}");
                            continue;
                        }

                        // We found a file
                        break;
                    }
                }
                else
                {
                    // As with calibration data, JSON pre-calibration files are read only when no
                    // binary one exists.
                    string[] preCalDataJsonFiles = Directory.GetFiles(calBackupSubDirectory, "*PreCalibration.json");

                    foreach (string preCalDataFile in preCalDataJsonFiles)
                    {
                        try
                        {
                            preCalData = ParseJsonPreCalibrationFile(preCalDataFile);
                        }
                        catch (Exception ex)
                        {
                            Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, $"Failed to parse {preCalDataFile}: {ex.Message}");
                            continue;
                        }
                        break;
                    }
                }

                manufacturingInfo = new ManufacturingInfo();
                // Manufacturing info uses the same pattern; a backup without it keeps the empty
                // ManufacturingInfo made just above.
                manufacturingInfoFiles = Directory.GetFiles(calBackupSubDirectory, "*ManufacturingInfo.bin");

                if (manufacturingInfoFiles.Length > 0)
                {
                    // Parse file names
                    foreach (string manufacutringInfoFile in manufacturingInfoFiles)
                    {
                        try
                        {
                            manufacturingInfo = ParseBinaryManufacturingInfoFile(manufacutringInfoFile);
                        }
                        catch (Exception ex)
                        {
                            Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, $"Failed to parse {manufacutringInfoFile}: {ex.Message}");
                            continue;
                        }

                        // We found a file
                        break;
                    }
                }
                else
                {
                    string[] manufacturingInfoJsonFiles = Directory.GetFiles(calBackupSubDirectory, "*ManufacturingInfo.json");

                    foreach (string manufacutringInfoFile in manufacturingInfoJsonFiles)
                    {
                        try
                        {
                            manufacturingInfo = ParseManufacturingInfoFile(manufacutringInfoFile);
                        }
                        catch (Exception ex)
                        {
                            Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI, $"Failed to parse {manufacutringInfoFile}: {ex.Message}");
                            continue;
                        }
                        break;
                    }
                }


                BackupCalibrationInfo.CalibrationStatuses status;
                // Status comes from the whole path using case-sensitive substring matches, checked
                // in this order, so a folder named "Run_FAILED_WARNING" counts as Failure, and a
                // folder with none of the words counts as Success.
                if (calBackupSubDirectory.Contains("INCOMPLETE"))
                    status = BackupCalibrationInfo.CalibrationStatuses.Incomplete;
                else if (calBackupSubDirectory.Contains("FAILED"))
                    status = BackupCalibrationInfo.CalibrationStatuses.Failure;
                else if (calBackupSubDirectory.Contains("WARNING"))
                    status = BackupCalibrationInfo.CalibrationStatuses.Warning;
                else
                    status = BackupCalibrationInfo.CalibrationStatuses.Success;

                // Folder backups are never marked as the active backup; the caller adds the active
                // PC entry separately.
                BackupCalibrationInfo newCalibrationInfo = new BackupCalibrationInfo(calBackupSubDirectory, BackupCalibrationInfo.BackupSources.PC, calData, preCalData,
                    false, status, manufacturingInfo);


                calibrationInfoList.Add(newCalibrationInfo);
            }
            // Ordering comes from the comparison BackupCalibrationInfo defines; it is done before
            // the active entry is inserted, so that entry stays first whatever the sort gives.
            calibrationInfoList.Sort();


            return calibrationInfoList;
        }


        /// <summary>
        /// Reads a protobuf binary file first as the request message that wraps the data, then as
        /// the bare data message, and gives null if the file is missing or neither attempt yields a
        /// value.
        /// </summary>
        private T ParseBinaryFile<T, TRequest>(string fileName, Func<TRequest, T> extractData)
            where T : class, IMessage, new()
            where TRequest : class, IMessage, new()
        {
            // A missing file returns null without a log entry, unlike a parse failure.
            if (!File.Exists(fileName))
                return null;

            // Try parsing as request first, then directly as target type
            var result = TryParseAsRequest<T, TRequest>(fileName, extractData);
            // Null here means either that parsing as the request threw, or that it succeeded but
            // the embedded field was absent. A bare-message file can often be read as a request
            // without error, leaving that field unset, so the direct parse is needed as well.
            if (result != null)
                return result;

            // Fallback: try parsing directly as target type
            return TryParseDirectly<T>(fileName);
        }

        private T TryParseAsRequest<T, TRequest>(string fileName, Func<TRequest, T> extractData)
            where T : class, IMessage
            where TRequest : class, IMessage, new()
        {
            try
            {
                using (var inputFile = File.OpenRead(fileName))
                {
                    var request = new TRequest();
                    // MergeFrom reads the whole stream into the new message; any exception,
                    // including a failing extractData, is logged and turned into null.
                    request.MergeFrom(inputFile);
                    return extractData(request);
                }
            }
            catch (Exception e)
            {
                Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI,
                    $"Failed to parse {fileName}: {e.Message} as {typeof(TRequest).Name} - attempting to parse as {typeof(T).Name}");
                return null;
            }
        }

        /// <summary>
        /// Parse failures are logged and become null, so callers see no exception from a bad binary
        /// file.
        /// </summary>
        private T TryParseDirectly<T>(string fileName) where T : class, IMessage, new()
        {
            try
            {
                using (var inputFile = File.OpenRead(fileName))
                {
                    var result = new T();
                    result.MergeFrom(inputFile);
                    return result;
                }
            }
            catch (Exception e)
            {
                Log.Record(LineViewLogLevel.Info, LineViewLogCategory.HMI,
                    $"Failed to parse {fileName}: {e.Message} as {typeof(T).Name}");
                return null;
            }
        }
        /// <summary>
        /// Binary system calibration files may hold either a SetSystemCalibrationRequest or a bare
        /// CalibrationData; both are accepted.
        /// </summary>
        private CalibrationData ParseBinarySystemCalibrationFile(string calFileName)
        {
            return ParseBinaryFile<CalibrationData, SetSystemCalibrationRequest>(
                calFileName, request => request.CalibrationData);
        }

        private PreCalibrationData ParseBinaryPreCalibrationFile(string calFileName)
        {
            return ParseBinaryFile<PreCalibrationData, SavePreCalibrationDataRequest>(
                calFileName, request => request.PreCalibrationData);
        }

        private ManufacturingInfo ParseBinaryManufacturingInfoFile(string manufacturingInfoFile)
        {
            return ParseBinaryFile<ManufacturingInfo, SetManufacturingInfoRequest>(
                manufacturingInfoFile, request => request.ManufacturingInfo);
        }

        /// <summary>
        /// Opposite of the binary readers: every parse failure is rethrown as a plain Exception
        /// carrying the message, which the folder scan catches and logs before trying the next
        /// file.
        /// </summary>
        private CalibrationData ParseJsonSystemCalibrationFile(string calFileName)
        {
            CalibrationData dataToCheck = new CalibrationData();

            // Read the file as a string.
            using (StreamReader reader = new StreamReader(calFileName))
            {
                // The parser settings give a recursion limit of 100 for nested messages.
                try
                {
                    // Parse each JSON format type individually since client and server use different struct types.
                    JsonParser parser = new JsonParser(new JsonParser.Settings(100));
                    string fileText = reader.ReadToEnd();
                    try
                    {
                        // Google.Protobuf's JSON parser rejects unknown fields by default, so a
                        // bare CalibrationData document fails here with
                        // InvalidProtocolBufferException and is parsed again below; a request
                        // without the field gives null.
                        dataToCheck = parser.Parse<SetSystemCalibrationRequest>(fileText).CalibrationData;
                    }
                    catch (InvalidProtocolBufferException)
                    {
                        // Any error in this fallback parse reaches the outer catch and is wrapped
                        // there.
                        dataToCheck = parser.Parse<Torbenia.G3Ls.CalibrationData>(fileText);
                    }

                }
                catch (Exception ex)
                {
                    // Only the message text is kept in the new exception; an error opening the
                    // file happens before this try and propagates unwrapped.
                    throw new Exception("Error Parsing JSON: " + ex.Message);
                }
                finally
                {
                    reader.Close();
                }
            }
            return dataToCheck;
        }

        private PreCalibrationData ParseJsonPreCalibrationFile(string calFileName)
        {
            PreCalibrationData dataToCheck = new PreCalibrationData();

            // Read the file as a string.
            using (StreamReader reader = new StreamReader(calFileName))
            {
                try
                {
                    // Parse each JSON format type individually since client and server use different struct types.
                    JsonParser parser = new JsonParser(new JsonParser.Settings(100));
                    string fileText = reader.ReadToEnd();
                    // Same request-then-bare-message order as the calibration JSON reader, for
                    // pre-calibration data.
                    dataToCheck = new PreCalibrationData();
                    try
                    {
                        dataToCheck = parser.Parse<SavePreCalibrationDataRequest>(fileText).PreCalibrationData;
                    }
                    catch (InvalidProtocolBufferException)
                    {
                        dataToCheck = parser.Parse<Torbenia.G3Ls.PreCalibrationData>(fileText);
                    }

                }
                catch (Exception ex)
                {
                    throw new Exception("Error Parsing JSON: " + ex.Message);
                }
                finally
                {
                    reader.Close();
                }
            }
            return dataToCheck;
        }

        private ManufacturingInfo ParseManufacturingInfoFile(string manufacturingInfoFileName)
        {
            ManufacturingInfo dataToCheck = new ManufacturingInfo();

            // Read the file as a string.
            using (StreamReader reader = new StreamReader(manufacturingInfoFileName))
            {
                try
                {
                    // Parse each JSON format type individually since client and server use different struct types.
                    JsonParser parser = new JsonParser(new JsonParser.Settings(100));
                    string fileText = reader.ReadToEnd();

                    // Same order again for manufacturing info; a bare ManufacturingInfo document
                    // is what the fallback below handles.
                    dataToCheck = new ManufacturingInfo();
                    try
                    {
                        dataToCheck = parser.Parse<SetManufacturingInfoRequest>(fileText).ManufacturingInfo;
                    }
                    catch (InvalidProtocolBufferException)
                    {
                        dataToCheck = parser.Parse<ManufacturingInfo>(fileText);
                    }

                }
                catch (Exception ex)
                {
                    throw new Exception("Error Parsing JSON: " + ex.Message);
                }
                finally
                {
                    reader.Close();
                }
            }
            return dataToCheck;
        }

        /// <summary>
        /// Updates the backed up calibrations by both checking files on the PC and connecting with the pole.
        /// </summary>
        private void UpdateBackedUpCalibrations()
        {
            // PcBackup Repository
            List<BackupCalibrationInfo> backupCalibrations = GetPcCalibrationsFromBackupFolder();
            // These three hub-client reads are outside any try block, so an exception from them
            // leaves OnNavigatedTo before the selection step is updated.
            CalibrationData dataFromPcBackup = _grpcService.HubInterface.GetPcBackupSystemCalibration();
            PreCalibrationData preCalibrationPcData = _grpcService.HubInterface.GetPcBackupPreCalibration();
            var manufacturuingInfoPcData = _grpcService.HubInterface.GetPcBackupManufacturingInfo();

            // This entry stands for the backup currently in use on the PC: it is marked active and
            // given Active status, and the fixed path is stored only as its location label.
            var pcCalibrationBackupInfo = ConvertCalibrationDataToCalibrationInfo(@"C:\ProgramData\EltaZa\G3LS\Calibration\FullCalBackup",
                BackupCalibrationInfo.BackupSources.PC, dataFromPcBackup, preCalibrationPcData, true,
                BackupCalibrationInfo.CalibrationStatuses.Active, manufacturuingInfoPcData);

            // Inserting at index 0 after the sort keeps the active PC backup first in the PC list.
            backupCalibrations.Insert(0, pcCalibrationBackupInfo);

            List<BackupCalibrationInfo> poleCalibrationList = new List<BackupCalibrationInfo>();

            // Pi Repository
            if (_grpcService.Connected)
            {
                try
                {
                    // The three hub requests run in sequence inside one try, so a failure in any
                    // of them discards all pole data for this refresh.
                    CalibrationData dataFromPi = _grpcService.HubInterface.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;
                    PreCalibrationData preCalibrationPoleData = _grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;
                    ManufacturingInfo manufacturingInfoPoleData = _grpcService.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;

                    // "/data" is only the location label stored with the hub's active calibration.
                    BackupCalibrationInfo poleCalibrationInfo = ConvertCalibrationDataToCalibrationInfo("/data", BackupCalibrationInfo.BackupSources.Hub, dataFromPi, preCalibrationPoleData,
                        true,
                        BackupCalibrationInfo.CalibrationStatuses.Active, manufacturingInfoPoleData);

                    poleCalibrationList.Insert(0, poleCalibrationInfo);

                }
                catch (Exception ex)
                {
                    // A failed hub read is logged as a warning and leaves the pole list empty, so
                    // only PC backups are offered.
                    Log.Record(LineViewLogLevel.Warning, LineViewLogCategory.HMI, $"Failed to retrieve calibration: {ex.Message}");
                }
            }

            // PC backups and the hub's calibration go to the selection step as separate lists; the
            // pole list has at most one entry.
            _displayBackedUpCalibrationsStepViewModel.UpdateBackedUpCalibrations(backupCalibrations, poleCalibrationList);
        }

        /// <summary>
        /// Wraps the constructor so active entries can be built with manufacturing info left out,
        /// which then defaults to null.
        /// </summary>
        private static BackupCalibrationInfo ConvertCalibrationDataToCalibrationInfo(string path,
            BackupCalibrationInfo.BackupSources source,
            CalibrationData calibrationData,
            PreCalibrationData preCalibrationData,
            bool isActiveBackup,
            BackupCalibrationInfo.CalibrationStatuses status,
            ManufacturingInfo manufacturingInfo = null)
        {
            return new BackupCalibrationInfo(path,
                source, calibrationData, preCalibrationData,
                isActiveBackup, status, manufacturingInfo);
        }


        #endregion

        #region Private Data Members


        // View models for the sub steps
        private DisplayBackedUpCalibrationsStepViewModel _displayBackedUpCalibrationsStepViewModel;
        /// <summary>
        /// Built once in the constructor and reused by Steps and UpdateCallbackActions for the life
        /// of this view model.
        /// </summary>
        private ConfirmRestoreCalibrationStepViewModel _confirmRestoreCalibrationStepViewModel;
        private ResultsRestoreCalibrationStepViewModel _resultsRestoreCalibrationStepViewModel;

        /// <summary>
        /// Public fields rather than events; back and forward are not assigned in this class, and
        /// whatever they hold when UpdateCallbackActions runs is what the sub steps receive.
        /// </summary>
        public Action RestoreCalibrationNavigatgeBack;
        public Action RestoreCalibrationNavigatgeForward;
        /// <summary>
        /// Set to HandleExitRestoreCalibration in the constructor; more handlers added with +=
        /// reach the sub steps only after UpdateCallbackActions is called again.
        /// </summary>
        public Action RestoreCalibrationExit;

        // Used to access local files and the IP/port of the pole
        private readonly IG3lsHubGrpcClients _grpcService;

        // Reference to the region manager
        private IRegionManager _regionManager;

        #endregion

    }

    #endregion
}
