/*
 * A markdown link parsed from a topic. Convert returns a new Link with rewritten site and markdown
 * targets, logs any change to ResolvedLinks and registers the result in ListLink so later links
 * with the same site text can reuse it. GetUpdateLink renders a Link back to markdown text, which
 * ApiTopic.Save substitutes for the original.
 */
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.WebSite.LinksConverter.LinkHelper.Convert;
using DevExtreme.WebSite.LinksConverter.LinkHelper.LinkLog;
using System.Text.RegularExpressions;

namespace DevExtreme.WebSite.LinksConverter.LinkHelper
{
    public class Link
    {
        /// <summary>
        /// Matches a leading "Content/images/doc/" followed by two digits, an underscore and one
        /// digit.
        /// </summary>
        static readonly Regex _imageReplace = new Regex(@"^(Content\/images\/doc\/\d{2}_\d)", RegexOptions.Compiled);

        readonly string _topicPath;

        public string Title { get; set; }

        public string SiteLink { get; set; }

        public string MarkdownLink { get; set; }

        public string AbsoluteLink { get; set; }

        public Link(string topicPath)
        {
            _topicPath = topicPath;
            MarkdownLink = string.Empty;
        }

        public Link Convert()
        {
            if (string.IsNullOrEmpty(SiteLink))
            {
                return null;
            }

            var siteLinkConverted = SiteLink;
            var markdownLinkConverted = MarkdownLink;

            // Leading slashes are ignored for the prefix tests below, but kept in the http
            // rewrite.
            var siteLink = SiteLink.TrimStart('/');
            if (siteLink.StartsWith("http://"))
            {
                // Replaces only the scheme prefix.
                siteLinkConverted = Regex.Replace(SiteLink, "^(/*)http:", "$1https:");
            }
            else if (siteLink.StartsWith("Content"))
            {
                // For example "Content/images/doc/20_1/a.png" becomes "/images/a.png".
                siteLinkConverted = "/" + _imageReplace.Replace(siteLink, "images");
            }
            else if (siteLink.StartsWith("Demos") ||
                siteLink.StartsWith("Download") ||
                siteLink.StartsWith("New")
               )
            {
                siteLinkConverted = $"https://docs.example/{siteLink}";
            }
            else if (siteLink.StartsWith("Documentation") ||
                siteLink.StartsWith("{")
            ) // {basewidgetpath}, {widgetname}
            {
                // Only this branch sets a markdown target; SiteLink stays unchanged, so later
                // identical links hit the ListLink cache.
                markdownLinkConverted = new ConvertSiteLink(SiteLink, _topicPath).Convert();
            }
            else if (!siteLinkConverted.StartsWith('/') && !siteLinkConverted.StartsWith("https"))
            {
                BrokenLinks.Instance.Add(_topicPath, siteLinkConverted);
                Log.Error($"Broken links: {siteLinkConverted}\nPath: {_topicPath}");
            }

            var link = new Link(_topicPath)
            {
                Title = this.Title,
                AbsoluteLink = this.AbsoluteLink,
                SiteLink = siteLinkConverted,
                MarkdownLink = markdownLinkConverted
            };

            // Changes are judged against this link's own values, so only rewritten links reach
            // ResolvedLinks.
            if (!SiteLink.Equals(siteLinkConverted) || !MarkdownLink.Equals(markdownLinkConverted))
            {
                ResolvedLinks.Instance.Add(_topicPath, GetUpdateLink(link));
            }

            // ListLink keeps only the first Link for each converted SiteLink.
            ListLink.Instance.Add(link);
            return link;
        }

        /// <summary>
        /// With a markdown target the site link goes into the quoted title, e.g.
        /// "[List](/api-reference/x 'Documentation/y')"; otherwise the output is "[List](site)".
        /// </summary>
        public static string GetUpdateLink(Link link)
        {
            if (!string.IsNullOrEmpty(link.MarkdownLink))
            {
                return $"[{link.Title}]({link.MarkdownLink} '{link.SiteLink}')";
            }
            return $"[{link.Title}]({link.SiteLink})";
        }
    }
}
