/*
 * Topic variant that loads any existing file without the hidden and id checks ApiTopic applies, so
 * all its links are converted.
 */
using System.IO.Abstractions;

namespace DevExtreme.WebSite.LinksConverter.TopicHelper
{
    public class HowtoTopic : ApiTopic
    {
        public HowtoTopic() : base() { }

        public HowtoTopic(IFileSystem io) : base(io) { }

        public override void Load(string filePath)
        {
            if (_io.File.Exists(filePath))
            {
                _topicPath = filePath;
                _content = _io.File.ReadAllText(TopicPath);
            }
        }
    }
}
