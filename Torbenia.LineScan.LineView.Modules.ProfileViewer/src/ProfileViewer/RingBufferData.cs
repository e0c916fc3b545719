/*
 * Holds an int count and four byte lists, one per numbered camera, with nothing tying the count to
 * list lengths.
 */
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Torbenia.LineScan.LineView.Modules.ProfileViewer
{
    /// <summary>
    /// Lets runtime serializers persist every public field.
    /// </summary>
    [Serializable]
    public class RingBufferData
    {
        public int numCameraBytesInBuffer;
        public List<Byte> cam1LineVector;
        public List<Byte> cam2LineVector;
        public List<Byte> cam3LineVector;
        public List<Byte> cam4LineVector;
      
    }
}
