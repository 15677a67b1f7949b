/*
 * Converts camelCase names to lowercase dash-separated form and reports when that conversion left
 * a name unchanged.
 */
using System.Text;

namespace DevExtreme.WebSite.SyntaxDataGenerator {
    class SyntaxHelper {
        public static string Dasherize(string value) {
            return SyntaxHelper.Underscore(value).Replace('_', '-').Replace(' ', '-');
        }

        public static string GetSelector(string baseName, string selector) {
            // Returns null when the conversion produced the same string, which is how
            // VuePropertyName yields no name.
            if(baseName.CompareTo(selector) == 0) return null;
            return selector;
        }

        public static string Underscore(string value) {

            StringBuilder builder = new StringBuilder();
            foreach (var ch in value) {

                // Each uppercase letter becomes an underscore plus its lowercase form, so
                // "showBorders" becomes "show_borders".
                builder.Append(char.IsUpper(ch) ? $"_{char.ToLower(ch)}" : $"{ch}");
            }

            // Trimming drops the underscore left by a leading capital: "DataGrid" becomes
            // "_data_grid" and then "data_grid".
            return builder.ToString().Trim('_');
        }
    }
}
