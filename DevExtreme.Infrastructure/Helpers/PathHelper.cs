/*
 * Path helpers that resolve a path against a root, make a path relative to a folder, create
 * folders and switch separators.
 */
using System;
using System.IO;

namespace DevExtreme.Infrastructure.Helpers
{
    public static class PathHelper
    {
        public static string GetFullPath(string path, string rootDir)
        {
            // When path is rooted, Path.Combine drops rootDir, so an absolute path is used as it
            // stands. GetFullPath then folds away any '..' parts.
            return Path.GetFullPath(Path.Combine(
                Environment.ExpandEnvironmentVariables(rootDir), 
                Environment.ExpandEnvironmentVariables(path)));
        }

        public static string GetRelativePath(string path, string baseDirPath)
        {
            Uri baseUrl;
            // The trailing separator makes Uri treat the base as a folder: base C:\a\b with path
            // C:\a\b\c\d.txt gives c\d.txt. baseDirPath must not be empty.
            if(baseDirPath[baseDirPath.Length - 1] == Path.DirectorySeparatorChar) {
                baseUrl = new Uri(baseDirPath);
            }
            else {
                baseUrl = new Uri(baseDirPath + Path.DirectorySeparatorChar);
            }
            return Uri.UnescapeDataString(baseUrl.MakeRelativeUri(new Uri(path)).ToString().Replace('/', Path.DirectorySeparatorChar));
        }

        public static void EnsureDir(string path)
        {
            if(!string.IsNullOrEmpty(path) && !Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
        }

        public static string ToSystemPath(this string path)
            => path.Replace('\\', Path.DirectorySeparatorChar);
    }
}
