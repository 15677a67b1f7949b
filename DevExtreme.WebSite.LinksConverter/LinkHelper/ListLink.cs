/*
 * Process-wide cache of converted links keyed by SiteLink. Link.Convert fills it and
 * ConvertSiteLink reads it to reuse an earlier MarkdownLink. Keys compare case-sensitively, and
 * the first link added for a key is kept while later duplicates are ignored.
 */
using System.Collections.Generic;

namespace DevExtreme.WebSite.LinksConverter.LinkHelper
{
    class ListLink
    {
        readonly Dictionary<string, Link> _links;

        static ListLink _instance;

        public static ListLink Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ListLink();
                }
                return _instance;
            }
        }

        ListLink()
        {
            _links = new Dictionary<string, Link>();
        }

        public void Add(Link link)
        {
            if (_links.ContainsKey(link.SiteLink))
            {
                return;
            }
            _links.Add(link.SiteLink, link);
        }

        public void AddRange(IEnumerable<Link> links)
        {
            foreach (Link link in links)
            {
                Add(link);
            }
        }

        /// <summary>
        /// Returns null when no link with this exact site text was added.
        /// </summary>
        public Link GetLink(string siteLink) => _links.GetValueOrDefault(siteLink);
    }
}
