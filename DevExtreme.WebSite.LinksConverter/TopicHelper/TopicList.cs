/*
 * Gathers every .md file under the api-reference and concepts subdirectories of the docs path,
 * searching recursively. It creates an ApiTopic for paths containing "api-reference" and a
 * HowtoTopic for the rest, then loads each one. Topics are added even when Load keeps no content;
 * Program skips those. Both subdirectories must exist, since Directory.GetFiles throws for a
 * missing one.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;

namespace DevExtreme.WebSite.LinksConverter.TopicHelper
{
    class TopicList
    {
        private IFileSystem _io;

        public List<ApiTopic> Topics;
        public const string ApiReferenceDir = "api-reference";
        public const string HowtoDir = "concepts";

        public TopicList(string documentationPath) : this(documentationPath, new FileSystem()) { }

        public TopicList(string documentationPath, IFileSystem io)
        {
            _io = io;

            Topics = new List<ApiTopic>();
            foreach (string topicPath in GetTopicsPath(documentationPath, _io))
            {
                var topic = CreateTopic(topicPath, _io);
                topic.Load(topicPath);
                Topics.Add(topic);
            }
        }

        private ApiTopic CreateTopic(string filePath, IFileSystem io)
        {
            // The test is a substring match on the full path, so any path containing
            // "api-reference" anywhere becomes an ApiTopic.
            if (filePath.Contains(ApiReferenceDir))
            {
                return new ApiTopic(io);
            }
            return new HowtoTopic(io);
        }

        private IEnumerable<string> GetTopicsPath(string documentationPath, IFileSystem io)
        {
            var paths = new List<string>();

            foreach (var topicDir in new string[] { ApiReferenceDir, HowtoDir })
            {
                var path = Path.Combine(documentationPath, topicDir);
                string[] files = io.Directory.GetFiles(path, "*.md", SearchOption.AllDirectories);
                paths.AddRange(files);
            }

            return paths;
        }
    }
}
