/*
 * One documentation topic file. Load keeps its content only if the file exists, is not hidden and
 * has an id known to ArticlesProvider; otherwise the content stays null and ParseLinks returns
 * null, so Program skips the topic. ParseLinks extracts markdown links. Save replaces each link's
 * original text with its rendered form and writes the file only when something changed. The file
 * system is injected so it can be replaced.
 */
using DevExtreme.WebSite.LinksConverter.ArticleHelper;
using DevExtreme.WebSite.LinksConverter.LinkHelper;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExtreme.WebSite.LinksConverter.TopicHelper
{
    public class ApiTopic
    {
        protected readonly IFileSystem _io;

        protected string _topicPath;
        protected string _content;
        public string TopicPath { get => _topicPath; }
        public string Content { get => _content; }

        /// <summary>
        /// Matches "[title](target)" or "[title](markdown 'site')". The optional ")\.md" lets a
        /// target such as "a(b).md" keep its inner closing parenthesis.
        /// </summary>
        static readonly Regex _linkRegex = new Regex(@"\[(?<title>[^\]]+)\]\(((?<markdown>.+?(\)\.md)?)( '(?<site>.+?)')?)\)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public ApiTopic() : this(new FileSystem()) { }

        public ApiTopic(IFileSystem io)
        {
            _io = io;
        }

        public IEnumerable<Link> ParseLinks()
        {
            if (string.IsNullOrEmpty(_content))
            {
                return null;
            }

            var links = _linkRegex.Matches(_content);

            if (links.Count == 0)
            {
                return null;
            }

            // The Link objects are built lazily, each time the sequence is enumerated.
            return links.Select(matchLink =>
            {
                var title = matchLink.Groups["title"].Value;
                var siteLink = matchLink.Groups["site"].Value;
                var markdownLink = matchLink.Groups["markdown"].Value;

                return new Link(_topicPath)
                {
                    Title = title,
                    AbsoluteLink = matchLink.Value,
                    SiteLink = !string.IsNullOrEmpty(siteLink) ? siteLink : markdownLink, // siteLink can be empty
                    MarkdownLink = !string.IsNullOrEmpty(siteLink) ? markdownLink : string.Empty // markdownLink can be empty
                };
            });
        }

        public virtual void Load(string filePath)
        {
            if (!_io.File.Exists(filePath))
            {
                return;
            }

            var content = _io.File.ReadAllText(filePath);

            var attributeList = new Topics.TopicParser().GetAttributes(content);

            // A topic counts as hidden only when its "hidden" attribute is present with an empty
            // value.
            var isHidden = attributeList.GetValueOrDefault("hidden") == string.Empty;
            var isURLExist = ArticlesProvider.Instance.MembersID.Contains(attributeList.GetValueOrDefault("id"));
            if (isHidden || !isURLExist)
            {
                return;
            }

            _content = content;
            _topicPath = filePath;
        }

        public void Save(IEnumerable<Link> processedLinks)
        {
            var content = _content;

            foreach (Link link in processedLinks)
            {
                // Replace substitutes every occurrence of the exact original link text in the
                // content.
                content = content.Replace(link.AbsoluteLink, Link.GetUpdateLink(link));
            }

            // Unchanged files are not rewritten.
            if (!_content.Equals(content))
            {
                _io.File.WriteAllText(_topicPath, content);
            }
        }
    }
}
