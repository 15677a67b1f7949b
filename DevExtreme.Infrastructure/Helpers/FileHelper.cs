/*
 * Reads a slice of a file, and creates the folder that a file path needs.
 */
using System.IO;

namespace DevExtreme.Infrastructure.Helpers
{
    public static class FileHelper
    {
        public static string Read(string path, int startIndex, int length)
        {
            // FileShare.ReadWrite lets the read go ahead while other handles have the file open
            // for writing.
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                stream.Seek(startIndex, SeekOrigin.Begin);
                using (var reader = new StreamReader(stream)) {
                    // startIndex counts bytes, but length counts decoded chars. The result always
                    // has length chars, and any slots not filled by the read stay '\0'.
                    var buffer = new char[length];
                    reader.Read(buffer, 0, length);
                    return new string(buffer);
                }
            }
        }

        public static void EnsureFileDir(string path)
        {
            var file = new FileInfo(path);
            if(!file.Directory.Exists) {
                file.Directory.Create();
            }
        }
    }
}
