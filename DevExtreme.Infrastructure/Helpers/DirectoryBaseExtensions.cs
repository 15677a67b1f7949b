/*
 * Lists files through the IDirectory abstraction and drops any path that the exclude pattern
 * matches. With no pattern given, the listing is left unfiltered.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExtreme.Infrastructure.Helpers
{
    public static class DirectoryBaseExtensions
    {
        public static IEnumerable<string> EnumerateFiles(this IDirectory directory, string path, string searchPattern, SearchOption searchOption, Regex exclude)
        {
            return Ignore(directory.EnumerateFiles(path, searchPattern, searchOption), exclude);
        }

        public static IEnumerable<string> EnumerateFiles(this IDirectory directory, string path, Regex exclude)
        {
            return Ignore(directory.EnumerateFiles(path), exclude);
        }

        private static IEnumerable<string> Ignore(this IEnumerable<string> source, Regex exclude)
        {
            if (exclude != null) {
                // Backslashes become slashes before matching, so a single pattern written with '/'
                // fits paths that use either separator. The filter runs lazily, as the result is
                // enumerated.
                return source.Where(fileName => !exclude.IsMatch(fileName.Replace("\\", "/")));
            }
            return source;
        }
    }
}
