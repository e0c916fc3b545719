/*
 * Update commands with implicit values from CheckForUpdates = 0 to UpdateAndShutdown = 3.
 */
namespace TortaNex.Core.Models
{
    public enum UpdateCommand
    {
        CheckForUpdates,
        DisplayUpdates,
        UpdateAndReboot,
        UpdateAndShutdown
    }
}
