/*
 * String helpers for case-insensitive comparison, for stripping a prefix or suffix, for camel
 * casing and first-letter casing, and for plain or regex removal and replacement. The
 * case-insensitive checks use ordinal comparison, so they ignore culture.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExtreme.Infrastructure.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// Two nulls are equal, and a null and a non-null string are not.
        /// </summary>
        public static bool EqualsIgnoreCase(this string strA, string strB)
        {
            if(strA == null)
            {
                return strB == null;
            }
            return StringComparer.OrdinalIgnoreCase.Equals(strA, strB);
        }

        /// <summary>
        /// Pairs with EqualsIgnoreCase, so strings that differ only in case, such as ABC and abc,
        /// get the same hash. A null string throws.
        /// </summary>
        public static int GetHashCodeIgnoreCase(this string str)
        {
            if(str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }
            return StringComparer.OrdinalIgnoreCase.GetHashCode(str);
        }

        /// <summary>
        /// A null string passes through unchanged. With ignoreCase, removing foo from FooBar gives
        /// Bar, while the default match uses the culture-sensitive StartsWith(string).
        /// </summary>
        public static string RemovePrefix(this string str, string prefix, bool ignoreCase = false)
        {
            if (str == null) {
                return str;
            }
            if (ignoreCase ? str.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) : str.StartsWith(prefix)) {
                return str.Substring(prefix.Length);
            }
            return str;
        }

        /// <summary>
        /// Mirrors RemovePrefix at the end of the string: removing .json from items.json gives
        /// items.
        /// </summary>
        public static string RemoveSuffix(this string str, string suffix, bool ignoreCase = false)
        {
            if (str == null) {
                return str;
            }
            if (ignoreCase ? str.EndsWith(suffix, StringComparison.OrdinalIgnoreCase) : str.EndsWith(suffix)) {
                return str.Substring(0, str.Length - suffix.Length);
            }
            return str;
        }

        public static string ToUpperCamelCase(this string input) => input.ToCamelCase(true);
        public static string ToLowerCamelCase(this string input) => input.ToCamelCase(false);

        /// <summary>
        /// Empty pieces, as from "a__b" or a leading separator, make w[0] throw. Only each word's
        /// first letter changes: "foo_bar" gives FooBar or fooBar. With capitalizeFirst false only
        /// the first word starts lower-case.
        /// </summary>
        private static string ToCamelCase(this string input, bool capitalizeFirst)
        {
            return string.Join("", input.Split('_', '-', '.', ' ')
                .Select((w, i) => (capitalizeFirst || i > 0 ? char.ToUpper(w[0]) : char.ToLower(w[0])) + w.Substring(1)));
        }

        /// <summary>
        /// The string must not be empty. Only the first character changes, so fooBar gives FooBar.
        /// </summary>
        public static string UppercaseFirst(this string input)
            => char.ToUpper(input[0]) + input.Substring(1);

        public static string LowercaseFirst(this string input)
            => char.ToLower(input[0]) + input.Substring(1);

        /// <summary>
        /// A string can overlap itself: a lone quote counts as wrapped with a quote, because it
        /// both starts and ends with one.
        /// </summary>
        public static bool WrappedWith(this string str, string value)
            => str.StartsWith(value) && str.EndsWith(value);

        /// <summary>
        /// Removes every occurrence of the pattern, not only the first.
        /// </summary>
        public static string Remove(this string str, string pattern)
            => str.Replace(pattern, string.Empty);

        public static string RegexReplace(this string str, string pattern, string replacement, RegexOptions options)
            => Regex.Replace(str, pattern, replacement, options);

        public static string RegexReplace(this string str, string pattern, string replacement)
            => Regex.Replace(str, pattern, replacement);

        public static string RegexRemove(this string str, string pattern)
            => Regex.Replace(str, pattern, string.Empty);

        public static string RegexRemove(this string str, string pattern, RegexOptions options)
            => Regex.Replace(str, pattern, string.Empty, options);
    }
}
