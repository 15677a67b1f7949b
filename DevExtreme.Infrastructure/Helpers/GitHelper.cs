/*
 * Finds the commit hash that a working folder is on by reading files under its .git directory.
 * GetRevision climbs from the folder through its parents to the first .git directory it finds.
 * GetCurrentRevision then reads HEAD and either takes a hash from it directly or follows the ref
 * that HEAD names, first as a loose file and then in packed-refs. Each step that finds nothing
 * falls through, and the end result is null.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace DevExtreme.Infrastructure.Helpers
{
    public class GitHelper
    {
        private readonly string _basePath;
        public GitHelper(string path)
        {
            _basePath = path;
        }

        public static string GetRevision(string path)
        {
            if (!Directory.Exists(path)) {
                return null;
            }
            var current = new DirectoryInfo(path);

            while (current != null) {
                var gitPath = Path.Combine(current.FullName, ".git");
                if (Directory.Exists(gitPath)) {
                    return new GitHelper(gitPath).GetCurrentRevision();
                }
                current = current.Parent;
            }
            return null;
        }

        public string GetCurrentRevision()
        {
            var headStr = File.ReadAllText(Path.Combine(_basePath, "HEAD"));
            // In .NET, $ also matches before a final newline, so a HEAD file ending in \n still
            // matches a bare 40-hex-digit hash.
            var hashRegex = new Regex("^[0-9a-f]{40}$");
            var match = hashRegex.Match(headStr);
            if (match.Success) {
                return match.Value;
            }

            // When HEAD holds 'ref: refs/heads/main\n', refPath becomes 'refs/heads/main', because
            // . stops at the newline.
            match = Regex.Match(headStr, @"^ref: (?<refPath>.+)$");
            var refPath = match.Groups["refPath"].Value;
            var refPathFull = Path.Combine(_basePath, refPath);
            if(match.Success && File.Exists(refPathFull)) {
                match = hashRegex.Match(File.ReadAllText(refPathFull));
                if (match.Success) {
                    return match.Value;
                }
            }

            // A ref without a loose file is looked up in packed-refs, as a whole line.
            var packedRefs = Path.Combine(_basePath, "packed-refs");
            if(File.Exists(packedRefs)) {
                var packedRefsStr = File.ReadAllText(packedRefs);
                // Escaping makes dots and other special characters in the ref name match
                // literally, and Multiline lets ^ and $ match at each line.
                match = Regex.Match(packedRefsStr, @"^(?<hash>[0-9a-f]{40}) +" + Regex.Escape(refPath) + "$", RegexOptions.Multiline);
                if (match.Success) {
                    return match.Groups["hash"].Value;
                }
            }
            
            return null;
        }
    }
}
