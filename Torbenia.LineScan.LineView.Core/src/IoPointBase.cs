/*
 * Describes one I/O point: its name, the name and integer address of its endpoint, and whether it
 * is an input, an output or both.
 */
namespace Torbenia.LineScan.LineView.Core
{
    public class IoPointBase
    {
        public enum IoDirection
        {
            IN,
            OUT,
            INOUT,
        }

        public string Name { get; set; }
        public string EndpointName { get; set; }
        public int EndpointAddress { get; set; }
        public IoDirection PointDirection { get; set; }
    }
}
