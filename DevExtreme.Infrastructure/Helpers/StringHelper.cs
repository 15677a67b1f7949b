/*
 * Turns plurals into singulars, using a few fixed names and a general rule, and orders strings by
 * ordinal char codes.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DevExtreme.Infrastructure.Helpers
{
    public static class StringHelper
    {
        private class UniversalStringComparer : IComparer<string>
        {
            public int Compare(string x, string y) => CompareUniversally(x, y);
        }
        public static IComparer<string> UniversalComparer = new UniversalStringComparer();

        public static string GetSingular(this string input)
        {
            var singularSubstitutes = new Dictionary<string, string>
            {
                ["valueAxis"] = "valueAxis",
                ["series"] = "series",
                ["categories"] = "category",
            };
            // Listed words skip the regex, which would turn series into serie and categories into
            // categorie.
            if(singularSubstitutes.ContainsKey(input))
            {
                return singularSubstitutes[input];
            }
            // The optional group takes away an 'e' after x or s and keeps that letter: boxes gives
            // box, and values gives value.
            return Regex.Replace(input, @"(([xs])e)?s$", "$2");
        }

        public static int CompareUniversally(string strA, string strB)
        {
            return string.CompareOrdinal(strA, strB);
        }
    }
}
