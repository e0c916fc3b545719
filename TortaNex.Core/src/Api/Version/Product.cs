/*
 * Names each product with an explicit number and a Description attribute holding its display text.
 * IFSCoreSettings.GetVersionInfo takes the number as an int, so SeltaNix is passed as 3.
 */
using System;
using System.ComponentModel;

namespace TortaNex.Core.Api.Version
{
    public enum Product
    {
        [Description("Unknown")]
        Unknown = 0,
        /// <summary>
        /// The display text can differ from the member name; TortaNex shows as "FS Core", so
        /// display code has to read the attribute, not the name.
        /// </summary>
        [Description("FS Core")]
        TortaNex = 1,
        [Description("Systool 3")]
        Systool3 = 2,
        [Description("FS Golf")]
        SeltaNix = 3,
        [Description("FS Updater")]
        FsUpdater = 4,
        [Description("FS OS")]
        FsOs = 5,
        [Description("Baseball")]
        MsBaseball = 6,
        [Description("Home Run Derby")]
        MsHomeRunDerby = 7,
        [Description("Basketball")]
        MsBasketball = 8,
        [Description("Bocce")]
        MsBocce = 9,
        [Description("Carniville")]
        MsCarniville = 10,
        [Description("Cricket")]
        MsCricket = 11,
        [Description("Feild Goal Kick")]
        MsFGK = 12,
        [Description("Hockey")]
        MsHockey = 13,
        [Description("Lacrosse")]
        MsLacrosse = 14,
        [Description("Quarterback Challenge")]
        MsQBC = 15,
        [Description("Laser Camera")]
        LaserCamera = 16,
        [Description("Rugby")]
        MsRugby = 17,
        [Description("Soccer")]
        MsSoccer = 18,
        [Description("Shooter")]
        Shooter = 19,
        [Description("Wild Game Hunt")]
        WildGameHunt = 20,
        [Description("Zombie Dodgeball")]
        MsZombie = 21,
        /// <summary>
        /// No member has value 22; DspFirmware jumps from MsZombie's 21 to 23, so casting 22 to
        /// Product gives an unnamed value.
        /// </summary>
        [Description("DSP Firmware")]
        DspFirmware = 23,
        [Description("Ion 2.5 Firmware")]
        Ion25Firmware = 24,
        [Description("Ion 3 Firmware")]
        Ion3Firmware = 25,
        [Description("Showdown")]
        Showdown = 26,
        [Description("FS Golf Trial")]
        SeltaNixTrial = 27,
        [Description("FS Launcher")]
        FsLauncher = 28,
        [Description("FS Football")]
        FsFootball = 29,
        /// <summary>
        /// Values must stay fixed once stored or sent, because the int passed to GetVersionInfo is
        /// the only link back to a member.
        /// </summary>
        [Description("FS Games")]
        FsGames = 30,
    }
}
