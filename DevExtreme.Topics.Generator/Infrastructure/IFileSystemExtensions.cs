/*
 * Creates a directory, or a file path's parent directory, through the abstract file system only
 * when it does not exist yet, so writes there have a folder.
 */
using System.IO;
using System.IO.Abstractions;

namespace DevExtreme.Topics.Generator.Infrastructure
{
    public static class IFileSystemExtensions
    {
        public static void EnsureFileDir(this IFileSystem io, string filePath)
        {
            EnsureDir(io, Path.GetDirectoryName(filePath));
        }
        
        public static void EnsureDir(this IFileSystem io, string dirPath)
        {
            var dir = io.DirectoryInfo.New(dirPath);
            if (!dir.Exists)
            {
                dir.Create();
            }
        }
    }
}
