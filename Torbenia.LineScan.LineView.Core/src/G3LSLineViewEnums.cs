/*
 * Names the two planes, PLANE_1 and PLANE_2, nested inside G3LSLineViewEnums.
 */
namespace Torbenia.LineScan.LineView.Core
{
    public class G3LSLineViewEnums
    {
        public enum G3lsPlane
        {
            PLANE_1,
            PLANE_2
        }
    }
}
