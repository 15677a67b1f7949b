/*
 * Loads documentation article metadata from two XML content maps into one shared static instance,
 * then answers lookups by article id or file path. Initialize must run before Instance is used. It
 * reads JS-ApiReference.xml and JS-Howto.xml from the given folder and turns each article element
 * into an Article keyed by a normalized id. It also collects memberId attributes along the way.
 * Lookups pass incoming ids through MinifyId so they match the stored keys.
 */
using DevExtreme.Infrastructure.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Xml.Linq;

namespace DevExtreme.WebSite.LinksConverter.ArticleHelper
{
    public class ArticlesProvider
    {
        /// <summary>
        /// MinifyId deletes these characters from ids, so a heading such as "Intro (v2)." becomes
        /// "Intro v2" before spaces are replaced.
        /// </summary>
        private static readonly char[] prohibitedHeaderCharacters = new char[] { '\'', '\"', '(', ')', ',', '.', '#' };
        private static readonly XName XML_ELEMENT_ARTICLE = "article";
        private static readonly XName XML_ATTR_FILE = "file";
        private static readonly XName XML_ATTR_ID = "id";
        private static readonly XName XML_ATTR_MEMBER_ID = "memberId";
        private static readonly XName XML_ATTR_SORT = "sort";

        public readonly Dictionary<string, Article> Articles;
        /// <summary>
        /// Filled as a side effect of parsing both maps; the same memberId seen twice is stored
        /// once.
        /// </summary>
        public readonly HashSet<string> MembersID = new HashSet<string>();

        private static ArticlesProvider _instance;

        /// <summary>
        /// Null until Initialize runs; each Initialize call replaces the previous instance and its
        /// data.
        /// </summary>
        public static ArticlesProvider Instance {
            get { return _instance; }
        }

        public static void Initialize(string pathContentMap)
        {
            Initialize(pathContentMap, new FileSystem());
        }

        /// <summary>
        /// Taking the file system as a parameter lets callers read the content maps from somewhere
        /// other than disk.
        /// </summary>
        public static void Initialize(string pathContentMap, IFileSystem io)
        {
            _instance = new ArticlesProvider(pathContentMap, io);
        }

        private ArticlesProvider(string pathContentMap, IFileSystem io)
        {
            Articles = GetArticles(pathContentMap, io);
        }

        private string GetChildFileByHowto(string articleId)
        {
            // Takes the first other article whose id contains the given id as a substring, so the
            // match depends on dictionary order and may hit an unrelated id.
            var parentArticle = Articles
                .Where(a => a.Value.Id != articleId && a.Value.Id.Contains(articleId))
                .FirstOrDefault().Value;
            if (parentArticle == null) return null;

            if (!string.IsNullOrEmpty(parentArticle.Files)) return parentArticle.Files;
            // Recurses with the found article's id, which is longer each time, so the search ends.
            return GetChildFileByHowto(parentArticle.Id);
        }

        /// <summary>
        /// Example: "documentation/Guide/Intro/" is minified to "documentation/Guide/Intro", and
        /// then the prefix is stripped to give the key "Guide/Intro".
        /// </summary>
        public string GetPathById(string articleId)
        {
            var id = GetXmlId(articleId);
            var content = Articles.GetValueOrDefault(id);
            if (content == null) return null;

            if (string.IsNullOrEmpty(content.Files))
            {
                // Only Howto entries without a file borrow one from another article whose id
                // contains this id; other types give null.
                if (content.ArticleType != ArticleType.Howto) return null;
                return GetChildFileByHowto(id);
            }

            // An ApiReference file value may list several files separated by semicolons, and the
            // last non-empty one is used, so "a.md;b.md;" gives "b.md".
            if (content.ArticleType == ArticleType.ApiReference)
                return content.Files.Split(';', StringSplitOptions.RemoveEmptyEntries).Last();

            return content.Files;
        }

        public string GetXmlId(string articleId)
        {
            return MinifyId(articleId).Replace("documentation/", string.Empty).Trim('/');
        }

        /// <summary>
        /// Matches by substring, so a path also matches articles whose file value merely contains
        /// it, such as a longer path or one entry of a semicolon list.
        /// </summary>
        public IDictionary<string, Article> GetArticlesByFile(string path)
        {
            return Articles
                .Where(article => article.Value.Files.Contains(path))
                .ToDictionary();
        }

        private Dictionary<string, Article> GetArticles(string contentMapPath, IFileSystem io)
        {
            var articles = new Dictionary<string, Article>();
            ArticleType[] articleTypes = { ArticleType.ApiReference, ArticleType.Howto };
            foreach (var articleType in articleTypes)
            {
                var pathContentMap = Path.Combine(contentMapPath, $"JS-{articleType}.xml");
                var xDocument = XDocument.Parse(io.File.ReadAllText(pathContentMap));

                var xmlArticles = GetArticlesByContentMap(xDocument, articleType);
                foreach (var article in xmlArticles)
                {
                    // Dictionary.Add throws on a repeated key, so an id that appears twice, within
                    // one map or across both maps, stops loading.
                    articles.Add(article.Id, article);
                }
            }

            return articles;
        }

        private IEnumerable<Article> GetArticlesByContentMap(XDocument xDocument, ArticleType articleType)
        {
            var articles = new List<Article>();
            if (articleType == ArticleType.ApiReference)
            {
                // Descendants flattens the nesting, so every article at any depth becomes its own
                // entry, with no sort path.
                foreach (var xarticle in xDocument.Descendants(XML_ELEMENT_ARTICLE))
                {
                    var id = GetAttrByName(xarticle, XML_ATTR_ID).ToLower();
                    // With no file attribute, takes the first file found by walking down the first
                    // child article chain, or none.
                    var file = GetAttrByName(xarticle, XML_ATTR_FILE) ?? GetChildPath(xarticle) ?? String.Empty;

                    var articleId = MinifyId(id);
                    articles.Add(new Article(articleId, file, articleType, null));

                    var memberId = GetAttrByName(xarticle, XML_ATTR_MEMBER_ID);
                    if (!string.IsNullOrEmpty(memberId)) MembersID.Add(memberId);
                }
            }
            else
            {
                var xArticles = new List<Article>();
                var xRoot = xDocument.Element("articles");
                // The Howto map is walked recursively from the root's direct article children so
                // that each entry records its position.
                foreach (var xArticle in xRoot.Elements("article"))
                {
                    GetChild(xArticles, xArticle, String.Empty);
                }
                articles.AddRange(xArticles);
            }
            return articles;
        }

        private void GetChild(List<Article> listArticles, XElement currentNode, string path)
        {
            // The path accumulates sort attributes from the top down, so a child with sort "20"
            // under a parent with sort "10" gets "/10/20". Children are added to the list before
            // their parent.
            path = path + "/" + GetAttrByName(currentNode, XML_ATTR_SORT);
            if (currentNode.HasElements)
            {
                var listChildNode = currentNode.Elements(XML_ELEMENT_ARTICLE);
                foreach (var node in listChildNode)
                {
                    GetChild(listArticles, node, path ?? "");
                }
            }
            var id = GetAttrByName(currentNode, XML_ATTR_ID).ToLower();
            var file = GetAttrByName(currentNode, XML_ATTR_FILE) ?? String.Empty;
            listArticles.Add(new Article(MinifyId(id), file, ArticleType.Howto, path));

            var memberId = GetAttrByName(currentNode, XML_ATTR_MEMBER_ID);
            if (!string.IsNullOrEmpty(memberId)) MembersID.Add(memberId);
        }

        private string GetAttrByName(XElement xElement, XName xName)
        {
            return xElement.Attribute(xName)?.Value;
        }

        /// <summary>
        /// Follows only the first article child at each level, stopping at the first file attribute
        /// found or at a node with no children.
        /// </summary>
        private string GetChildPath(XElement xElement)
        {
            var path = string.Empty;
            while (string.IsNullOrEmpty(path) && xElement.HasElements)
            {
                xElement = xElement.Element("article");
                path = GetAttrByName(xElement, XML_ATTR_FILE);
            }
            return path;
        }

        /// <summary>
        /// Example: "Guide/Getting Started#Intro (v2)." splits on '/' and '#' to give
        /// "Guide/Getting Started/Intro (v2).". Stripping the listed characters gives
        /// "Guide/Getting Started/Intro v2", and replacing spaces gives
        /// "Guide/Getting_Started/Intro_v2".
        /// </summary>
        public static string MinifyId(string id)
        {
            var cleanId = string.Join('/', id.Split(new[] { '/', '#' }, StringSplitOptions.RemoveEmptyEntries));
            cleanId = string.Join(string.Empty,
                cleanId.Split(prohibitedHeaderCharacters, StringSplitOptions.RemoveEmptyEntries));
            return cleanId.Replace(' ', '_');
        }
    }
    /// <summary>
    /// GetArticles loads content maps only for Howto and ApiReference.
    /// </summary>
    public enum ArticleType
    {
        Undefined,
        Howto,
        ApiReference
    }
}
