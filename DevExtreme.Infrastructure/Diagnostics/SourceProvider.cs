/*
 * Reads code snippets from files under a root directory for diagnostic output. The single-location
 * overload reads the slice a FileLocation names and strips its indentation. The list overload
 * labels each location with a bracketed file and character range, then appends the stripped
 * snippet below it.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using DevExtreme.Infrastructure.Helpers;
using System.IO;

namespace DevExtreme.Infrastructure.Diagnostics {
    public class SourceProvider : ISourceProvider {
        readonly string _rootDir;

        public SourceProvider(string rootDir) {
            _rootDir = rootDir;
        }

        public string GetSource(FileLocation sourceLocation) {
            var source = FileHelper.Read(Path.Combine(_rootDir, sourceLocation.FilePath), sourceLocation.Start, sourceLocation.Length);
            // Trailing tabs go first, then leading and trailing newlines. The multiline regex then
            // removes whitespace at each line start, and because \s also matches newlines it
            // swallows blank lines too, so "  a\n\n  b" becomes "a\nb".
            var unindentTabs = source.TrimEnd('\t');
            var trimmed = unindentTabs.Trim('\n');
            var regex = new Regex(@"^\s*", RegexOptions.Multiline);
            return regex.Replace(trimmed, string.Empty);
        }

        public string GetSource(IEnumerable<FileLocation> sourceLocations) {
            var sb = new StringBuilder();
            foreach(var sourceLocation in sourceLocations) {
                // The header shows start and end offsets, so Start 10 with Length 5 prints
                // [file:10-15]; zero-length locations get only the header and no file read.
                sb.AppendLine($"[{ sourceLocation.FilePath }:{ sourceLocation.Start }-{ sourceLocation.Start + sourceLocation.Length }]");
                if(sourceLocation.Length == 0) {
                    continue;
                }

                var source = GetSource(sourceLocation);
                if(!string.IsNullOrEmpty(source)) {
                    sb.AppendLine(source);
                    sb.AppendLine();
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }
    }

    public interface ISourceProvider {
        string GetSource(FileLocation sourceLocation);
        string GetSource(IEnumerable<FileLocation> sourceLocations);
    }
}
