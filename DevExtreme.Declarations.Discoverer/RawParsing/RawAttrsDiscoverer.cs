using System;
using System.Collections.Generic;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Declarations.Discoverer.RawParsing
{
    internal class RawAttrsDiscoverer
    {
        private const string START = "/**";
        private const string END = "*/";

        internal IEnumerable<(MultiValueDictionary attrs, FileLocation fileLocation)>
            Discover(string text, string relFilePath)
        {
            var parser = new RawAttrsParser();

            MultiValueDictionary attrs = null;
            string comment = null;
            int start = 0, end = 0;
            do
            {
                start = GetCommentStart(text, end);
                if (start == -1)
                {
                    break;
                }

                end = GetCommentEnd(text, start);
                if (end == -1)
                {
                    break;
                }

                comment = text.Substring(start, end - start + 1);
                // Inside a do-while, continue jumps to the loop condition, which holds at this
                // point, so the scan goes on to the next block.
                if (string.IsNullOrEmpty(comment) || !comment.Contains("@"))
                {
                    continue;
                }

                try
                {
                    attrs = parser.Parse(comment);
                }
                catch (Exception e)
                {
                    Log.Error(e, $"Unable parse attrs:\n {comment}");
                    continue;
                }

                // The offset and length describe the extracted body, not the whole comment
                // including its markers.
                yield return (attrs, new FileLocation(
                    relFilePath,
                    start,
                    end - start + 1,
                    DetectIndent(comment)
                ));
            } while (start != -1 && end != -1);
        }

        private static int GetCommentStart(string text, int end)
        {
            int start = text.IndexOf(START, end);
            if (start == -1 || start >= text.Length - START.Length)
            {
                return -1;
            }

            // A comment that closes on its opening line starts right after "/**".
            var close = text.IndexOf(END, start + START.Length);
            var lineEnd = text.IndexOf('\n', start);
            if (close != -1 && (lineEnd == -1 || close < lineEnd))
            {
                return start + START.Length;
            }

            // A multi-line block's body begins on the line after the opening marker, so the rest
            // of the opening line is skipped.
            start = lineEnd;

            if (start == -1 || start >= text.Length - START.Length)
            {
                return -1;
            }

            return start + 1;
        }

        private static int GetCommentEnd(string text, int start)
        {
            int end = text.IndexOf(END, start);
            if (end == -1)
            {
                return -1;
            }

            var lineStart = text.LastIndexOf('\n', end);
            // "*/" on the comment's first line closes a one-line comment just before it.
            if (lineStart < start)
            {
                return end - 1;
            }

            return lineStart - 1;
        }

        private static int DetectIndent(string comment)
        {
            // Turns the column of the first '*' into indent levels of four spaces, e.g. "    *
            // @name" gives 4/4 = 1. A one-line body with no '*' gives -1/4, which integer division
            // truncates to 0.
            return comment.IndexOf("*") / 4;
        }
    }
}
