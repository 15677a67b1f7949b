using System.Text.RegularExpressions;

namespace DevExtreme.Descriptions.Injector {
    /// <summary>
    /// Makes a description fit where its stub stood inside a JS doc comment: one line, with no
    /// text that would close the comment.
    /// </summary>
    public static class DescriptionNormalizer {
        /// <summary>
        /// A null description gives an empty string. Line breaks and the spaces around them become
        /// one space, and "*/" becomes "*\/".
        /// </summary>
        public static string Normalize(string description) {
            if (string.IsNullOrEmpty(description)) {
                return string.Empty;
            }

            return Regex.Replace(description.Trim(), @"\s*[\r\n]+\s*", " ").Replace("*/", "*\\/");
        }
    }
}
