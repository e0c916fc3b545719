/*
 * Serializable container for one byte count and four separate per-camera line byte lists.
 */
using System;
using System.Collections.Generic;

namespace Torbenia.LineScan.LineView.Modules.ReferenceCompare
{
    [Serializable]
    public class RingBufferData
    {
        public int numCameraBytesInBuffer = 0;
        /// <summary>
        /// The lists start null; nothing here creates them.
        /// </summary>
        public List<byte> cam1LineVector;
        public List<byte> cam2LineVector;
        public List<byte> cam3LineVector;
        public List<byte> cam4LineVector;
    }
}
