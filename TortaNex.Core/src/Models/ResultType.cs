/*
 * Two outcomes with explicit values: Success is 0 and default, Error is 1.
 */
using System;

namespace TortaNex.Core.Models
{
    [Serializable()]
    public enum ResultType
    {
        Success = 0,
        Error = 1
    }
}
