/*
 * Reads typed values from XML attributes and the raw inner content of elements. Both GetAttribute
 * overloads look up the attribute by name and pass its text to ConvertFromString; they differ only
 * in what happens when the attribute is absent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Torbenia.LineScan.LineView.Core
{
    class Elements
    {
        /// <param name="default_val">The default value of an attribute if the attribute is null.</param>
        public static T GetAttribute<T>(XElement element, string attribute, T default_val)
        {
            // Only a missing attribute returns default_val; an attribute that is present but fails
            // to convert still throws.
            XAttribute attr = element.Attribute(attribute);

            if (attr != null)
            {
                return ConvertFromString<T>(attr.Value);
            }
            return default_val;
        }

        /// <exception cref="InvalidOperationException">The attribute is missing.</exception>
        public static T GetAttribute<T>(XElement element, string attribute)
        {
            XAttribute attr = element.Attribute(attribute);
            if (attr != null)
            {
                return ConvertFromString<T>(attr.Value);
            }
            throw new InvalidOperationException(string.Format("{0} tags require {1} attribute", element.Name, attribute));
        }

        /// <summary>
        /// Regex and GlobalParseString are built directly from the text, and any other T goes
        /// through its TypeConverter, e.g. T as int with "42" gives 42.
        /// </summary>
        private static T ConvertFromString<T>(string convert_from)
        {
            if (typeof(T) == typeof(Regex))
            {
                return (T)(object)new Regex(convert_from);

            }
            else if (typeof(T) == typeof(GlobalParseString))
            {
                return (T)(object)new GlobalParseString(convert_from);
            }
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(convert_from);
        }

        /// <summary>
        /// Joins the string form of each child node, so child elements keep their markup:
        /// &lt;a&gt;x&lt;b/&gt;y&lt;/a&gt; gives x&lt;b /&gt;y.
        /// </summary>
        public static string GetElementText(XElement element)
        {
            return string.Concat(element.Nodes().Select(t => t.ToString()));
        }
    }
}
