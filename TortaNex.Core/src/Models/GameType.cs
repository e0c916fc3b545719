/*
 * Unknown is -1, so Hockey is 0 and default(GameType) is Hockey, not Unknown; Shooter is 12 and
 * App jumps to 1000.
 */
namespace TortaNex.Core.Models
{
    /// <summary>
    /// Represents a product's game type.
    /// </summary>
    public enum GameType
    {
        Unknown = -1,
        Hockey,
        Baseball,
        Golf,
        Football,
        Basketball,
        Soccer,
        Bocce,
        Carniville,
        Cricket,
        Lacrosse,
        Rugby,
        Zombie,
        Shooter,
        App = 1000
    }
}
