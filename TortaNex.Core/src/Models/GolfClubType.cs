/*
 * Names golf clubs, each with readable Description text; values run implicitly from Unknown = 0 to
 * Putter = 18, the same numbers Club gives the matching clubs, so an int cast between the two maps
 * those clubs to each other.
 */
using System;
using System.ComponentModel;

namespace TortaNex.Core.Models
{
    /// <summary>
    /// The Serializable attribute lets .NET serializers that check for it write this enum.
    /// </summary>
    [Serializable()]
    public enum GolfClubType
    {
        [Description("")]
        Unknown,

        [Description("Driver")]
        Driver,

        [Description("Two Wood")]
        TwoWood,

        [Description("Three Wood")]
        ThreeWood,

        [Description("Four Wood")]
        FourWood,

        [Description("Five Wood")]
        FiveWood,

        [Description("One Iron")]
        OneIron,

        [Description("Two Iron")]
        TwoIron,

        [Description("Three Iron")]
        ThreeIron,

        [Description("Four Iron")]
        FourIron,

        [Description("Five Iron")]
        FiveIron,

        [Description("Six Iron")]
        SixIron,

        [Description("Seven Iron")]
        SevenIron,

        [Description("Eight Iron")]
        EightIron,

        [Description("Nine Iron")]
        NineIron,

        [Description("Pitching Wedge")]
        PitchingWedge,

        [Description("Sand Wedge")]
        SandWedge,

        [Description("Lob Wedge")]
        LobWedge,

        /// <summary>
        /// Putter is 18 and last; Club continues past 18 with hybrids, more woods and wedges, which
        /// have no member here.
        /// </summary>
        [Description("Putter")]
        Putter
    }
}
