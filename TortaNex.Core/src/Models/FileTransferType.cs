/*
 * Two file transfer kinds: Standard is 0 and the default, SwingViewer is 1.
 */
namespace TortaNex.Core.Models
{
    public enum FileTransferType
    {
        Standard,
        SwingViewer
    }
}
