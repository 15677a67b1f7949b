/*
 * Describes an immutable span of a file by its path, start offset, length and indent. The shared
 * comparer treats two locations as equal when path, start and length match, and it ignores Indent.
 * CreateSourceLocation returns a set built on that comparer, so such duplicates collapse into one
 * entry.
 */
using System.Collections.Generic;

namespace DevExtreme.Infrastructure {
    public class FileLocation {
        private class FileLocationComparer : IEqualityComparer<FileLocation> {
            public bool Equals(FileLocation x, FileLocation y)
                => x.FilePath == y.FilePath
                 && x.Start == y.Start
                 && x.Length == y.Length;

            /// <summary>
            /// Hashes the same three fields that Equals reads, so equal locations land in the same
            /// bucket.
            /// </summary>
            public int GetHashCode(FileLocation obj)
                => HashCode
                    .Of(obj.FilePath)
                    .And(obj.Start)
                    .And(obj.Length);
        }

        public static readonly IEqualityComparer<FileLocation> Comparer = new FileLocationComparer();

        public static ICollection<FileLocation> CreateSourceLocation()
                    => new HashSet<FileLocation>(Comparer);

        public readonly string FilePath;
        public readonly int Start;
        public readonly int Length;
        public readonly int Indent;

        public FileLocation(string filePath, int start, int length, int indent) {
            FilePath = filePath;
            Start = start;
            Length = length;
            Indent = indent;
        }

        /// <summary>
        /// Lets callers write var (path, start, length, indent) = location.
        /// </summary>
        public void Deconstruct(out string path, out int start, out int length, out int indent) {
            path = FilePath;
            start = Start;
            length = Length;
            indent = Indent;
        }
    }
}
