/*
 * Lists client kinds with implicit values counting up from Unknown = 0 to Api = 10.
 */
namespace TortaNex.Core.Models
{
    public enum ClientType
    {
        Unknown,
        Game,
        SwingTracker,
        TortaNexNode,
        LaunchMonitor,
        FSUpdater,
        FSOS,
        FSLauncher,
        Core,
        Cli,
        Api
    }
}
