/*
 * Values 0 to 5 match GameType's numbers through Soccer, but 6 is Other here and Bocce there.
 */
using System;

namespace TortaNex.Core.Models
{
    [Serializable()]
    public enum Sport
    {
        Hockey = 0,
        Baseball = 1,
        Golf = 2,
        Football = 3,
        Basketball = 4,
        Soccer = 5,
        Other = 6
    }
}
