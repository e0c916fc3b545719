/*
 * Checks that ObservableNamedDataProxy survives a provider read that throws: that read returns 0,
 * the next returns 7, and the subscriber is sent both values in that order.
 */
using System;
using System.Collections.Generic;
using Torbenia.LineScan.LineView.Core;
using Xunit;

namespace LineView.Tests.Core
{
    public class DataProxyTests
    {
        /// <summary>A provider whose first read fails, as a busy remote side would.</summary>
        private class FirstReadFails : IDataProxyProvider<int>
        {
            private int _reads;
            public int GetValue(string name) => ++_reads == 1 ? throw new TimeoutException("busy") : 7;
            public void SetValue(string name, int value) { }
        }

        [Fact]
        public void AFailedReadKeepsTheObserversForLaterValues()
        {
            var proxy = new ObservableNamedDataProxy<int>("Gain", new FirstReadFails(), true);
            var seen = new List<int>();
            ((IObservable<int>)proxy).Subscribe(seen.Add);

            // The TimeoutException does not reach the caller; the failed read gives default(int).
            Assert.Equal(0, proxy.GetValue());
            Assert.Equal(7, proxy.GetValue());
            Assert.Equal(new[] { 0, 7 }, seen);
        }
    }
}
