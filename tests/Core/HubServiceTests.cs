/*
 * Runs G3lsHubGrpcClientService against a local hub process on port 8085. It checks connection,
 * the calibration and manufacturing info read from the hub, and the calibration flags when only
 * the pre-calibration is dated. It also checks that raw-data polling works after the hub stops and
 * starts again. The constructor sets the global Settings before the service is built, and Dispose
 * stops the hub and restores the moved-aside backup folder. Connection changes arrive on
 * GrpcConnectionChangedEvent, are queued in order, and WaitFor drains them.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Google.Protobuf.WellKnownTypes;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.Services;
using Xunit;

namespace LineView.Tests.Core
{
    /// <summary>
    /// G3lsHubGrpcClientService against stubs/HubStandIn on 127.0.0.1:8085 (the service fixes the
    /// port; the HubIP setting points it here). The hub holds a pre-calibration but no system
    /// calibration, so the service must ask for a calibration run. The plugin's PC backups (a fixed
    /// folder) are moved aside meanwhile.
    /// </summary>
    [Collection("Core")]
    public class HubServiceTests : IDisposable
    {
        /// <summary>
        /// This field initializer runs before the constructor body, so the backup folder is already
        /// moved aside when the hub starts.
        /// </summary>
        private readonly MovedAside _backup = new MovedAside(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa", "G3LS", "Calibration", "FullCalBackup"));
        private readonly HubStandInProcess _hub;

        public HubServiceTests()
        {
            // Set before the service type is first touched: it reads the hub address once.
            Settings.Initialize(new UserSettingsService());
            Settings.OperatingHubIP = "127.0.0.1";
            Settings.LineViewMode = UserSettingsService.LineViewOperatingModes.LensAlignment;
            var dated = new CalibrationData
            {
                CalibrationDate = Timestamp.FromDateTime(new DateTime(2024, 1, 2, 0, 0, 0, DateTimeKind.Utc)),
                CameraSettings = new CameraSettings(),
                TimeoutSettings = new TimeoutSettings(),
                MaxObjectSizeSettings = new MaxObjectSizeSettings()
            };
            _hub = new HubStandInProcess(new ManufacturingInfo { SystemSerialNumber = "G3LS-0042", HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "2.4.17" } },
                new CalibrationData { CameraSettings = new CameraSettings { HLO = 901 } }, new PreCalibrationData { CalibrationData = dated }, 8085);
            // The service connects to this port, so the hub must take exactly 8085.
            Assert.Equal(8085, _hub.Port);
        }

        public void Dispose()
        {
            _hub.Dispose();
            _backup.Dispose();
        }

        [Fact]
        public void ConnectsReadsTheCalibrationAndPollsRawDataOnceAfterAReconnect()
        {
            var events = new EventAggregator();
            var readiness = new BlockingCollection<bool>();
            // Each connection change is queued in the order it is published.
            events.GetEvent<GrpcConnectionChangedEvent>().Subscribe(readiness.Add);
            int rawData = 0;
            events.GetEvent<G3lsRawDataEvent>().Subscribe(_ => Interlocked.Increment(ref rawData));

            var service = new G3lsHubGrpcClientService(events, null);
            CalibrationData received = null;
            // Subscribed straight after construction. The assertion below expects the very
            // instance stored in CurrentCalibration.
            service.CalibrationEventHandler += (sender, args) => received = args.CalData;

            Assert.True(WaitFor(readiness, true));
            Assert.True(service.Connected);
            Assert.Equal(901, service.CurrentCalibration.CameraSettings.HLO);
            Assert.Same(service.CurrentCalibration, received);
            // The undated system calibration counts as not valid and calls for a calibration run,
            // without raising a mismatch or a system error.
            Assert.False(service.CurrentCalibrationValid);
            Assert.True(service.NeedToRunCalibration);
            Assert.False(service.CalibrationMismatch || service.SystemError);
            Assert.Equal("G3LS-0042", service.CurrentManufacturingInfo.SystemSerialNumber);

            // The hub restarts while no page polls; after the reconnect one poller serves a page.
            _hub.Stop();
            // Waiting for false before true means a true queued from the first connection cannot
            // satisfy the reconnect wait.
            Assert.True(WaitFor(readiness, false));
            _hub.Start();
            Assert.Equal(8085, _hub.Port);
            Assert.True(WaitFor(readiness, true));
            service.RawDataPollRate = 100;
            events.GetEvent<ModuleLoopingRequestEvent>().Publish(Tuple.Create(G3lsHubGrpcClientService.ModuleRequestToLoop.MODULE_PROFILE_VIEWER, true));
            Thread.Sleep(1000);
            events.GetEvent<ModuleLoopingRequestEvent>().Publish(Tuple.Create(G3lsHubGrpcClientService.ModuleRequestToLoop.MODULE_PROFILE_VIEWER, false));
            // The upper bound fails if raw data arrives much faster than a single poller at this
            // rate delivers. The lower bound proves polling resumed after the reconnect.
            Assert.InRange(rawData, 1, 13);
        }

        /// <summary>
        /// Discards queued values until one equals value. It returns false only when nothing
        /// arrives within 20 seconds of a take.
        /// </summary>
        private static bool WaitFor(BlockingCollection<bool> readiness, bool value)
        {
            while (readiness.TryTake(out bool ready, TimeSpan.FromSeconds(20)))
            {
                if (ready == value)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
