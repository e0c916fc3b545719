/*
 * Exposes only a read-only string Type for message objects.
 */
namespace TortaNex.Core.Interfaces
{
    public interface ITypedMessage
    {
        string Type { get; }
    }
}
