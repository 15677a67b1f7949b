/*
 * Orders names made of runs of non-digits followed by digits: each text run is compared as a
 * string and then its number as an integer, so "arg2" sorts before "arg10", which a plain string
 * order would reverse.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DevExtreme.Declarations.Discoverer.Parsing
{
    public class FuncAttrNamesComparer : IComparer<string>
    {
        private static readonly Regex functionFieldRegex = new Regex("(?<string>[^\\d]+)(?<digit>[\\d]+)", RegexOptions.Compiled);

        public static readonly FuncAttrNamesComparer Instance = new FuncAttrNamesComparer();
        
        public int Compare(string x, string y)
        {
            var m1s = functionFieldRegex.Matches(x);
            var m2s = functionFieldRegex.Matches(y);

            for (var i = 0; i < m1s.Count; i++)
            {
                // x still has pairs after every pair of y matched it, so x sorts after y.
                if (m2s.Count <= i)
                {
                    return 1;
                }

                var string1 = m1s[i].Groups["string"].Value;
                var string2 = m2s[i].Groups["string"].Value;

                // string.CompareTo compares using the current culture, not ordinal order.
                var compareResult = string1.CompareTo(string2);

                if (compareResult != 0)
                {
                    return compareResult;
                }

                var digit1 = int.Parse(m1s[i].Groups["digit"].Value);
                var digit2 = int.Parse(m2s[i].Groups["digit"].Value);

                compareResult = digit1.CompareTo(digit2);

                if (compareResult != 0)
                {
                    return compareResult;
                }
            }

            // y has more pairs than x and all of x's pairs matched, so x sorts first. Text the
            // pattern does not match, such as trailing letters with no digits, never affects the
            // result.
            if (m1s.Count < m2s.Count)
            {
                return -1;
            }

            return 0;
        }
    }
}
