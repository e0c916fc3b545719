/*
 * Turns an enum value into the text of its Description attribute, or into the value's name when
 * that attribute is absent.
 */
using System;
using System.ComponentModel;

namespace TortaNex.Core.Extensions
{
    public static class Enum<T>
    {
        public static string GetEnumDescription(T value)
        {
            // Looks up the field named by ToString. A combined flags value such as "A, B" matches
            // no field, so the name string comes back unchanged.
            var field = value.GetType().GetField(value.ToString());
            var descriptionAttribute = field == null ? null : Attribute.GetCustomAttribute(field,
                                                                    typeof(DescriptionAttribute)) as DescriptionAttribute;
            return descriptionAttribute?.Description ?? value.ToString();
        }
    }
}
