/*
 * Adds GetDescription to any enum value; it uses reflection to return the text of the
 * DescriptionAttribute on the matching enum member.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Torbenia.LineScan.LineView.Core
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            // The name is null when the value matches no declared member, such as an undefined
            // flags combination or a cast integer, and the method then returns null, as it also
            // does when the member has no DescriptionAttribute.
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr =
                           Attribute.GetCustomAttribute(field,
                             typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            return null;
        }
    }
}
