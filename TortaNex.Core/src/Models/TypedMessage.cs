/*
 * Base message whose virtual Type string is overridden by subclasses to tag their kind.
 */
using TortaNex.Core.Interfaces;
using System;

namespace TortaNex.Core.Models
{
    public class TypedMessage : ITypedMessage
    {
        public virtual string Type { get; set; } = string.Empty;
    }
}
