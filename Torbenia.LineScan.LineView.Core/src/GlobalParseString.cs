/*
 * Text wrapper that expands <GlobalValue Key="..."/> tags when it is converted to a string,
 * looking up each key through Settings.TryGetGlobalValue. Expansion happens only at conversion
 * time, so the output reflects the global values as they are at that moment.
 */
using System;
using System.Text.RegularExpressions;

namespace Torbenia.LineScan.LineView.Core
{
    public class GlobalParseString
    {
        private string _content;
        private Regex _regex;

        public GlobalParseString(string content)
        {
            _content = content;
            // The pattern needs at least one whitespace character between GlobalValue and Key.
            // Group 1 captures the key, which may be empty.
            _regex = new Regex(@"<\s*GlobalValue\s\s*Key=""([^""]*)""\s*/>");
        }

        public static implicit operator string(GlobalParseString globalParseString)
        {
            return
                globalParseString == null || globalParseString._content == null
                ? null
                : globalParseString._regex.Replace(globalParseString._content, (match) => GetGlobalKey(match.Groups[1].Value));
        }

        public static implicit operator GlobalParseString(string s) => new GlobalParseString(s);

        public static GlobalParseString operator +(GlobalParseString opleft, GlobalParseString opright)
        {
            // Joins the raw contents, so tags in either operand stay unexpanded until the result
            // is converted.
            return (GlobalParseString)(opleft._content + opright._content);
        }

        /// <summary>
        /// An unknown key is replaced by its own name: Key="LINE" with no entry yields LINE. A
        /// found value is converted to a string, which in turn expands any tags it contains.
        /// </summary>
        private static string GetGlobalKey(string key)
        {
            if (Settings.TryGetGlobalValue(key, out GlobalParseString result))
            {
                return result;
            }
            else
            {
                return key;
            }
        }

        public override string ToString()
        {
            return (string)this;
        }
    }
}
