/*
 * Tests of the profile viewer's filtering and its .ZRB file reading that never construct
 * ProfileViewerViewModel and reach its private members by reflection. ZrbReader gives a
 * BinaryFormatter whose binder is the view model's nested RingBufferDataBinder. The filter test
 * feeds a nine-point impulse to ApplyFilters. The round-trip test writes with an unbound formatter
 * and reads through that binder. The last test shows the binder turning away a type other than
 * RingBufferData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using OxyPlot;
using OxyPlot.Series;
using Torbenia.LineScan.LineView.Modules.ProfileViewer;
using Xunit;

namespace LineView.Tests.ProfileViewer
{
    // The ring-buffer dump writes RingBufferData to .ZRB with a plain BinaryFormatter
    // (RequestRingBufferStopDump); opening a .ZRB reads it back through the view model's
    // RingBufferDataBinder (ReadRingBufferZynqFile). The view model itself holds WPF types.
    public class RingBufferFileTests
    {
        /// <summary>
        /// A new formatter on each call. Type.GetType with throwOnError true fails the test at once
        /// if the binder type cannot be found, and the true given to Activator.CreateInstance lets
        /// it use a non-public constructor.
        /// </summary>
        private static BinaryFormatter ZrbReader() => new BinaryFormatter
        {
            Binder = (SerializationBinder)Activator.CreateInstance(Type.GetType(
                "Torbenia.LineScan.LineView.Modules.ProfileViewer.ProfileViewerViewModel+RingBufferDataBinder, Torbenia.LineScan.LineView.Modules.ProfileViewer", true), true)
        };

        [Fact]
        public void FivePointFiltersWeighBothNeighboursOfEachSideAlike()
        {
            // GetUninitializedObject runs no constructor, so ApplyFilters is invoked on an
            // instance whose fields all hold their default values.
            var viewModel = FormatterServices.GetUninitializedObject(typeof(ProfileViewerViewModel));
            var applyFilters = typeof(ProfileViewerViewModel).GetMethod("ApplyFilters", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var filter in new[] { ProfileViewerViewModel.FilterType.FIR_LP5, ProfileViewerViewModel.FilterType.FIR_HP5 })
            {
                var series = new LineSeries();
                // An impulse of 16 at index 4 among zeros. Under a kernel that is symmetric about
                // the peak, points 3 and 5 (one away) and points 2 and 6 (two away) come out equal
                // in pairs.
                for (int i = 0; i < 9; i++)
                {
                    series.Points.Add(new DataPoint(i, i == 4 ? 16 : 0));
                }
                applyFilters.Invoke(viewModel, new object[] { series, filter, 0.5 });

                Assert.Equal(series.Points[2].Y, series.Points[6].Y);
                Assert.Equal(series.Points[3].Y, series.Points[5].Y);
                // A non-zero value two points from the impulse shows that the filter reaches two
                // neighbours on each side.
                Assert.NotEqual(0, series.Points[6].Y);
            }
        }

        [Fact]
        public void ZrbFileRoundTrips()
        {
            var data = new RingBufferData
            {
                numCameraBytesInBuffer = 3,
                cam1LineVector = new List<byte> { 1, 2, 3 },
                cam2LineVector = new List<byte> { 4, 5, 6 },
                cam3LineVector = new List<byte> { 7, 8, 9 },
                cam4LineVector = new List<byte> { 250, 0, 255 },
            };
            string path = Path.GetTempFileName();
            try
            {
                using (var writeBin = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    new BinaryFormatter().Serialize(writeBin, data);
                }
                RingBufferData read;
                using (var reader = new StreamReader(path))
                {
                    // The stream is read through the StreamReader's BaseStream, not through the
                    // text reader itself.
                    read = (RingBufferData)ZrbReader().Deserialize(reader.BaseStream);
                }
                Assert.Equal(3, read.numCameraBytesInBuffer);
                Assert.Equal(data.cam1LineVector, read.cam1LineVector);
                // The cam4 vector includes 0 and 255, so both ends of the byte range are checked.
                Assert.Equal(data.cam4LineVector, read.cam4LineVector);
            }
            finally
            {
                // GetTempFileName has already created the file, so the finally block deletes it
                // even when an assertion fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void ZrbReaderRefusesOtherTypesSoTheProtobufReaderIsTried()
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, new List<int> { 1 });
            stream.Position = 0;
            // Given a serialized List<int>, the binder makes Deserialize throw
            // SerializationException instead of returning an object.
            Assert.Throws<SerializationException>(() => ZrbReader().Deserialize(stream));
        }
    }
}
