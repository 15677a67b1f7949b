/*
 * Static regex rewrites between the "X.Options", "XOptions" and "X_Options" spellings of option
 * type names, plus predicates used while handling topics.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DevExtreme.Topics
{
    public static class Patches
    {
        public static string ConvertOptionsNameFromOldConvention(string text)
        {
            // Only a ".Options" right after the leading word run changes: "dxButton.Options"
            // becomes "dxButtonOptions".
            return Regex.Replace(text, @"(?<=^\w+)\.Options", "Options");
        }
        public static string ConvertOptionsNameToOldConvention(string text)
        {
            // "dxButtonOptions" becomes "dxButton.Options". The literal replace then restores
            // "LoadOptions", which the regex first turned into "Load.Options".
            return Regex.Replace(text, @"(?<=^\w+)Options", ".Options").Replace("Load.Options", "LoadOptions");
        }
        public static string ConvertOptionsTypesRefs(string text)
        {
            // A word ending in "Options", bounded by "_", a space or the string edges, gets an
            // underscore: "dxButtonOptions" becomes "dxButton_Options".
            return Regex
                .Replace(text, @"(?<=(_| |^)\w+)Options(?=_| |$)", "_Options")
                .Replace("dxLookupOptions", "dxLookup.Options");
        }

        public static string ConvertOptionsTypesRefsInAttrKey(string text)
        {
            // Only "Options" after the colon of a "return", "param(...)" or "field(...)" key is
            // rewritten, e.g. "param(e): dxButtonOptions" becomes "param(e): dxButton_Options".
            return Regex
                .Replace(text, @"(?<=(return|((param|field)\(.*\))):.*\w)Options", "_Options")
                .Replace("Load_Options", "LoadOptions");
        }
        public static bool ShouldSkipTopic(string docid)
        {
            return docid.EndsWith("Options");
        }
        public static bool IsApproachSection(string text)
        {
            // TopicParser uses this to keep a block with any of these framework headings out of
            // section parsing.
            return  text.Contains("##### Angular") ||
                    text.Contains("##### React") ||
                    text.Contains("##### Vue") ||
                    text.Contains("##### jQuery");
        }
        /// <summary>
        /// Header keys whose values TopicGenerator rewrites with ConvertOptionsNameToOldConvention
        /// instead of ConvertOptionsTypesRefs.
        /// </summary>
        public static ICollection<string> IdLikeAttrs = new HashSet<string>{ "id", "dep", "inherits" };
    }
}
