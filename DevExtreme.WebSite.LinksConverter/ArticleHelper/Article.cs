/*
 * Holds one article entry, with its id prefixed "apireference/" for API reference articles and
 * "guide/" for every other type, along with its files and path.
 */
namespace DevExtreme.WebSite.LinksConverter.ArticleHelper
{
    public class Article
    {
        public string Id { get; }

        public string Files { get; set; }

        public string Path { get; }

        public ArticleType ArticleType { get; }

        public Article(string id, string files, ArticleType type, string path = null)
        {
            Id = type == ArticleType.ApiReference ? "apireference/" + id : "guide/" + id;
            Files = files;
            ArticleType = type;
            Path = path;
        }
    }
}
