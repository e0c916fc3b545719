/*
 * Parses optional targetversion= and adjustorvalue= arguments. When a target version is given, it
 * checks that the installed LineView executable has exactly that version. If no error code has
 * been set, it runs the calibration patches in a fixed order. Argument failures set their exit
 * code before throwing: 122 for a bad format, 133 for a missing executable, 144 for an empty
 * version and 155 for a mismatch. Any other argument error gives 166, and a patch failure gives
 * 177. Patching runs only while the exit code is still 0.
 */
using CalibrationPatch;
using Torbenia.G3Ls;
using System;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;


namespace CalibrationPatch
{
    class Program
    {
        static int Main(string[] args)
        {
            int exitCode = 0; // exit code of 0 = successful completion, non-zero = unsuccessful

            // Support to allow a Bat file launch with a specific work or line-view versions. 
            double newAdjustor = -1;

            CalibrationPatchLogger logger = new CalibrationPatchLogger();
            logger.Log("Starting Calibration Patch...");

            // With no arguments the version check is skipped and the default patches run, with the
            // adjustor left at -1.
            if (args.Length > 0) 
            {
                logger.Log($"Found {args.Length} command line argument(s)...");
                try 
                {
                    string targetVersion = string.Empty;
                    string localExeVersion = string.Empty;
                    bool specificTargetedVersion = false;

                    // Every argument is checked against both keys. A later argument with the same
                    // key overwrites the earlier value.
                    for (int i = 0; i <= args.Length - 1; i++)
                    {
                        logger.Log("Parsing command line argument '" + args[i] + "'");
                        args[i] = args[i].TrimStart('/');
                        args[i] = args[i].TrimStart('-');
                        // The key match ignores case because the argument is lowered before
                        // Contains.
                        if (args[i].ToLowerInvariant().Contains("targetversion=") == true)
                        { 
                            Match regexMatches = Regex.Match(args[i], @"=\d+\.\d+\.\d+\.\d+");
                            if (regexMatches.Success == true)
                            {
                                specificTargetedVersion = true;
                                targetVersion = regexMatches.Groups[0].Value.Substring(1);
                                logger.Log($"--> Parsed '" + targetVersion + "' as version command line argument.");
                            }
                            else
                            {
                                // The code is set before throwing, so the catch below logs only
                                // the message and keeps 122.
                                exitCode = 122;
                                throw new Exception(
                                    $"The value passed with 'targetversion=' did not match #.#.#.# version format.");
                            }
                        }
                        if (args[i].ToLowerInvariant().Contains("adjustorvalue=") == true)
                        {
                            // The value needs a digit right after "=": "adjustorvalue=0.95" yields
                            // 0.95, while "=.5" and "=-1" do not match and end with code 122.
                            Match regexMatches = Regex.Match(args[i], @"=\d+(\.\d*)?");
                            if (regexMatches.Success == true)
                            {
                                // The invariant culture makes "." the decimal separator whatever
                                // the machine's locale. A parsed 0 is not positive, so Main later
                                // applies the default adjustor patch instead.
                                newAdjustor = Convert.ToDouble(regexMatches.Groups[0].Value.Substring(1), CultureInfo.InvariantCulture);
                                logger.Log($"--> Parsed '{newAdjustor}' as delta T adjustor command line argument.");
                            }
                            else
                            {
                                exitCode = 122;
                                throw new Exception(
                                    $"The value passed with 'adjustorvalue=' did not match the format for a double.");
                            }
                        }
                    }

                    if (specificTargetedVersion == true)
                    {
                        logger.Log("TARGETED VERSION CALIBRATION PATCH : command line argument targets systems with LineView executable '" + targetVersion + "'.");

                        string localLineViewExePath = @"C:\Contoso\Tools\G3LS LineView\Torbenia.LineScan.LineView.exe";
                        if (File.Exists(localLineViewExePath) == false)
                        {
                            exitCode = 133;
                            throw new Exception("Failed to find LineView executable '" + localLineViewExePath + "'");
                        }
                        // A FileVersion string that Version cannot parse throws below, and since
                        // no code has been set, that ends in exit code 166.
                        localExeVersion = FileVersionInfo.GetVersionInfo(localLineViewExePath).FileVersion;
                        logger.Log("LineView in Contoso Tools folder has version '" + localExeVersion + "'.");

                        if (localExeVersion != string.Empty)
                        {
                            var localExeVersionObj = new Version(localExeVersion);
                            var targetVersionObj = new Version(targetVersion);
                            if (localExeVersionObj.CompareTo(targetVersionObj) != 0)
                            {
                                exitCode = 155;
                                throw new Exception("VERSION MISSMATCH: Local LineView executable version is '" + localExeVersion + "' and the patch tool targets '" + targetVersion + "' from the command line argument.");
                            }
                            logger.Log("VERSION MATCH: local LineView executable version is '" + localExeVersion + "' and the patch tool targets " + targetVersion + " from the command line argument.");
                        }
                        else
                        {
                            exitCode = 144;
                            throw new Exception("Invalid version string from the local LineVew executable.");
                        }
                    }  
                    else
                    {
                        logger.Log("GENERIC CALIBRATION PATCH : command line argument for targeted version was not provided.");                         
                    }                         
                }
                catch (Exception e)
                {
                    // A code of 0 here means the exception did not come from one of the checks
                    // above.
                    if (exitCode == 0)
                    {
                        exitCode = 166;
                        logger.Log("Error while checking local and target versions: " + e.Message);
                    }
                    else
                    {
                        logger.Log(e.Message);
                    }
                }
            }
            else
            {
                newAdjustor = -1;
                logger.Log($"DEFAULT CALIBRATION PATCH : command line arguments for targeted version and adjustor value were not provided.");
            }

            // only run if exit code is 0 (or there were no command line arguments provided)
            if (exitCode == 0)
            {
                // The manager starts as null, so the finally block skips Shutdown when the
                // constructor itself throws.
                CalibrationPatchManager manager = null;
                try
                {
                    manager = new CalibrationPatchManager(logger);
                    // The order is read, pixel threshold patch, HLO/VLO patch, adjustor patch,
                    // save, then the .bin backups. The backups therefore run only after the save
                    // has been verified.
                    CalibrationData updatedCalibrationData = manager.GetSystemCalibrationData();
                    updatedCalibrationData = manager.ApplyMinPixelThresholdPatch(updatedCalibrationData);
                    updatedCalibrationData = manager.ApplyHloVloPatch(updatedCalibrationData);

                    // If we managed to get a positive value for the dT adjustor,
                    // let's apply it as well.
                    if (newAdjustor > 0)
                    {
                        updatedCalibrationData = manager.ApplyTracksSpeedAdjustorPatch(updatedCalibrationData, newAdjustor);
                    }
                    else
                    { 
                        updatedCalibrationData = manager.ApplyTracksSpeedAdjustorPatch(updatedCalibrationData);
                    }

                    manager.SaveCalibrationData(updatedCalibrationData);
                    manager.CreateOtherBinFilesIfDoesNotExist();
                    logger.Log("Calibration Patch completed successfully!");
                }
                catch (Exception e)
                {
                    logger.Log("Failed to apply calibration patches: " + e.Message);
                    // Any failure while reading, patching, saving or backing up ends the run with
                    // code 177.
                    exitCode = 177;
                }
                finally
                {
                    // Open hub streams would keep Grpc.Core's exit hook waiting for ever.
                    manager?.Shutdown();
                }
            }
            // The final code is logged on every path, including argument failures, before Main
            // returns it.
            logger.Log(string.Format("EXIT CODE = {0}", exitCode));
            return exitCode;
        }
    }
}
