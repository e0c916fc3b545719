/*
 * Holds a typed input/output point value with its name, endpoint name, optional endpoint address
 * and direction, filled in by one of three constructors.
 */
namespace Torbenia.LineScan.LineView.Core
{
    using System;

    public class IoPoint<T> : IoPointBase
    {
        public IoPoint(T initalValue)
        {
            this.Value = initalValue;
        }

        public IoPoint(T initalValue, string name, string endpointName, IoDirection direction)
        {
            this.Value = initalValue;
            this.Name = name;
            this.EndpointName = endpointName;
            this.PointDirection = direction;
        }

        public IoPoint(T initalValue, string name, string endpointName, int endpointAddress, IoDirection direction)
        {
            this.Value = initalValue;
            this.Name = name;
            this.EndpointName = endpointName;
            this.EndpointAddress = endpointAddress;
            this.PointDirection = direction;
        }

        public new T Value { get; set; }

        public new bool IsEvent { get; set; }

        public new DateTime EventLastFired { get; set; }

        /// <summary>
        /// Hides object.GetType, so through this type it returns T, e.g. typeof(int) for
        /// IoPoint&lt;int&gt;; called through an object reference it still returns
        /// IoPoint&lt;int&gt;.
        /// </summary>
        public new Type GetType()
        {
            return typeof(T);
        }
    }
}
