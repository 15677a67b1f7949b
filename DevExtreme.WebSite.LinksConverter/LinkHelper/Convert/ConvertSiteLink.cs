/*
 * Resolves one documentation site link from a topic into a markdown route. Links with another
 * version number and {basepath} links yield an empty string. Placeholder links are delegated to
 * ConvertLinkHelper. A plain link first reuses the MarkdownLink of an earlier Link cached in
 * ListLink, and otherwise is looked up by its lowercase id. Any unresolved path or route is added
 * to BrokenLinks and logged as an error, returning an empty string.
 */
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.WebSite.LinksConverter.ArticleHelper;
using DevExtreme.WebSite.LinksConverter.LinkHelper.LinkLog;
using System;
using System.Text.RegularExpressions;

namespace DevExtreme.WebSite.LinksConverter.LinkHelper.Convert
{
    class ConvertSiteLink
    {
        private static readonly Regex _version = new Regex(@"\d\d_\d", RegexOptions.Compiled);

        string _link;
        string _topicPath;
        public ConvertSiteLink(string link, string topicPath)
        {
            _link = link;
            _topicPath = topicPath;
        }

        public string Convert()
        {
            // A version-like pattern (two digits, underscore, digit) is only warned about, not
            // counted as broken.
            if (_version.IsMatch(_link))
            {
                Log.Warn($"Link '{_link}' contains link with another version in '{_topicPath}' topic");
                return string.Empty;
            }

            // The lowercase copy is used only for matching and id lookup; helpers and the ListLink
            // cache receive the original text.
            string link = _link.ToLowerInvariant();

            if (link.Contains("{basepath}"))
            {
                return string.Empty;
            }

            string path = string.Empty;
            if (link.StartsWith("{basewidgetpath}"))
            {
                path = ConvertLinkHelper.GetFilePathForWidgetPath(_link, _topicPath);
            }
            else if (link.Contains("{widgetname}"))
            {
                path = ConvertLinkHelper.GetFilePathForWidgetName(_link, _topicPath);
            }
            else if (link.Contains("{currentpath}"))
            {
                path = ConvertLinkHelper.GetFilePathForCurrentPath(_link, _topicPath);
            }
            else
            {
                // A cached hit returns immediately and skips GetGitHubPath.
                var existingLink = ListLink.Instance.GetLink(_link);
                if (existingLink != null)
                {
                    return existingLink.MarkdownLink;
                }

                path = ArticlesProvider.Instance.GetPathById(link);
            }

            if (string.IsNullOrEmpty(path))
            {
                BrokenLinks.Instance.Add(_topicPath, _link);
                Log.Error($"Broken links: {_link}\nPath: {_topicPath}");
                return string.Empty;
            }

            string gitPath = ConvertLinkHelper.GetGitHubPath(_link, path);

            if (string.IsNullOrEmpty(gitPath))
            {
                BrokenLinks.Instance.Add(_topicPath, _link);
                Log.Error($"Broken links: {_link}\nPath: {_topicPath}");
                return string.Empty;
            }

            return gitPath;
        }
    }
}
