/*
 * Collects links grouped under the topic path they came from, with topics kept in first-added
 * order. Save writes the groups as a nested markdown list headed by the total link count.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DevExtreme.WebSite.LinksConverter.LinkHelper.LinkLog
{
    public class LinkLog
    {
        readonly Dictionary<string, List<string>> _list;

        public LinkLog()
        {
            _list = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Duplicate links are kept, so the same link can appear twice under one topic and is
        /// counted twice.
        /// </summary>
        public void Add(string topicPath, string link)
        {
            var builder = GetResultBuilder(topicPath);
            builder.Add(link);
        }

        public void Save(string outputFile)
        {
            var textBuilder = new StringBuilder();
            int count = 0;
            foreach (string topic in _list.Keys)
            {
                textBuilder.AppendLine($"- {topic}");
                textBuilder.AppendLine();
                foreach (string link in _list[topic])
                {
                    textBuilder.AppendLine($"    - {link}");
                    textBuilder.AppendLine();
                    count++;
                }
            }
            // An empty log still writes "Total count: 0"; TrimEnd drops the blank lines left after
            // the last entry.
            File.WriteAllText(outputFile, $"Total count: {count}\r\n{textBuilder}".TrimEnd());
        }

        List<string> GetResultBuilder(string topicPath)
        {
            if (_list.ContainsKey(topicPath))
            {
                return _list[topicPath];
            }

            var list = new List<string>();
            _list.Add(topicPath, list);
            return list;
        }
    }
}
