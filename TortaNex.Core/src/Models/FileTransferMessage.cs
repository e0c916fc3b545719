/*
 * Typed message describing a file to transfer, by name, path, size and transfer type, with a flag
 * marking it ready for transfer.
 */
namespace TortaNex.Core.Models
{
    public class FileTransferMessage : TypedMessage
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public FileTransferType FileTransferType { get; set; }
        public bool ReadyForTransfer { get; set; }
        public long FileSize { get; set; }
        public override string Type { get; set; } = "FileTransferMessage";
    }
}
