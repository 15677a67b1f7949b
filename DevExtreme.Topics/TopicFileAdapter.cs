/*
 * Loads a topic file into an attribute dictionary and writes it back through the generator. It
 * keeps the loaded key order and skips the write when the output matches the text as read. All
 * instances share one static parser and one generator. Callers may edit Attributes between
 * LoadFile and SaveFile. FileContent keeps the original text for the comparison.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using System;
using System.Linq;

namespace DevExtreme.Topics
{
    public class TopicFileAdapter
    {
        private static readonly TopicParser _parser = new TopicParser();
        private static readonly TopicGenerator _generator = new TopicGenerator();
        /// <summary>
        /// Key order captured at load and passed to ToReorderedDictionary on save. It is empty when
        /// the two-argument constructor is used.
        /// </summary>
        private readonly IReadOnlyList<string> _sortedKeys;

        private static readonly IReadOnlyList<string> EmptyKeysList = Enumerable.Empty<string>().ToArray();
        
        public string FilePath { get; private set; }
        public string FileContent { get; private set; }
        public Dictionary<string, string> Attributes { get; set; }

        public static TopicFileAdapter LoadFile(IFileSystem io, string filePath)
        {
            // A missing file becomes null text, which gives no attributes and no content, so
            // SaveFile later creates the file.
            var topicText = io.File.Exists(filePath) ? io.File.ReadAllText(filePath) : null;
            return LoadTopic(topicText, filePath);
        }

        public static TopicFileAdapter LoadTopic(string topicText, string topicPath)
        {
            var attrs = string.IsNullOrEmpty(topicText) ?
                        new Dictionary<string, string>() :
                        _parser.GetAttributes(topicText);

            return new TopicFileAdapter(topicPath, attrs, topicText);
        }
        public TopicFileAdapter(string filePath, Dictionary<string, string> attributes)
        {
            FilePath = filePath;
            Attributes = attributes;
            FileContent = null;
            _sortedKeys = EmptyKeysList;
        }

        public TopicFileAdapter(string filePath, Dictionary<string, string> attributes, string fileContent)
        {
            FilePath = filePath;
            Attributes = attributes;
            FileContent = fileContent;
            // Null attributes fall back to the empty key list.
            _sortedKeys = attributes?.Keys.ToArray() ?? EmptyKeysList;
        }

        public void SaveFile(IFileSystem io)
        {
            var sortedAttrs = Attributes.ToReorderedDictionary(_sortedKeys);
            var generatedContent = _generator.GenerateTopic(sortedAttrs);
            // The generator's AppendLine emits Environment.NewLine, so line endings are normalized
            // to "\n" before comparing and writing.
            var newContent = generatedContent.Replace("\r\n", "\n");

            if (io.File.Exists(FilePath))
            {
                // This compares against the raw text as read, so a file stored with "\r\n" differs
                // and is rewritten with "\n". FileContent is null after the two-argument
                // constructor, so an existing file is then always written.
                if (string.Equals(newContent, FileContent))
                    return;
                io.File.WriteAllText(FilePath, newContent);
                Log.Debug($"  Updated: {FilePath}");
            }
            else
            {
                io.File.WriteAllText(FilePath, newContent);
                Log.Debug($"  Created: {FilePath}");
            }
        }
    }
}
