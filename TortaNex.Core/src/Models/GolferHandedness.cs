/*
 * Unknown is explicitly 0, the default, then LeftHanded 1, RightHanded 2.
 */
using System;

namespace TortaNex.Core.Models
{
    [Serializable()]
    public enum GolferHandedness
    {
        Unknown = 0,
        LeftHanded,
        RightHanded
    }
}
