/*
 * Turns placeholder site links into markdown file paths, then turns those paths into site routes.
 * GetFilePathForWidgetPath, GetFilePathForWidgetName and GetFilePathForCurrentPath expand
 * {basewidgetpath}, {widgetname} or {currentpath} using the articles that share the current
 * topic's file. GetCommonPath then picks one file among the candidates' files, preferring a file
 * under the topic's parent widget directory. GetGitHubPath strips the content root and any root
 * file name, then routes to /api-reference/ or /concepts/ from the article types recorded for that
 * file. Every lookup goes through the ArticlesProvider singleton, which Program initializes before
 * any topic is loaded.
 */
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.WebSite.LinksConverter.ArticleHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExtreme.WebSite.LinksConverter.LinkHelper.Convert
{
    public class ConvertLinkHelper
    {
        /// <summary>
        /// Content root that RemoveDirPath strips from paths and that GetParentWidgetPath prepends
        /// to widget directories.
        /// </summary>
        public const string DIR_PATH = @"c:\content";
        /// <summary>
        /// Widget names ChooseId prefers when several candidate ids remain.
        /// </summary>
        private static readonly string[] _defaultWidgets = new string[] { "datagrid", "list", "selectbox" };

        /// <summary>
        /// Returns a site route for a resolved file path, or null when the file maps to no article
        /// type or to more than two types; the caller records a null result as a broken link.
        /// </summary>
        public static string GetGitHubPath(string link, string targetPath)
        {
            // A path without ".md" is returned unchanged as a finished target.
            if (!targetPath.EndsWith(".md"))//Maybe this is direct path
            {
                return targetPath;
            }

            string gitPath = RemoveDirPath(targetPath);
            // When the file is the root file of its directory, the directory itself is looked up
            // and linked.
            gitPath = RemoveRootFile(gitPath);

            // Distinct types of the articles whose files include this path; the count decides the
            // branch below.
            var directoryArticleTypes = ArticlesProvider.Instance.GetArticlesByFile(gitPath)
                .Select(a => a.Value.ArticleType)
                .Distinct();

            // For example "\guide\My Topic,x.md" becomes "guide/My%20Topic%2Cx.md".
            var refPath = GetGitHubLink(gitPath).Trim('/');

            switch (directoryArticleTypes.Count())
            {
                case 1: // Common reference
                    return directoryArticleTypes.First() == ArticleType.ApiReference
                        ? $"/api-reference/{refPath}"
                        : $"/concepts/{refPath}";

                case 2: // Mixed reference
                    // The check is a case-sensitive search for the text "ApiReference" in the
                    // original link; if it is absent, Howto is preferred.
                    var preferredArticleType = link.Contains(ArticleType.ApiReference.ToString())
                        ? ArticleType.ApiReference
                        : ArticleType.Howto;
                    return directoryArticleTypes.Single(type => type == preferredArticleType) == ArticleType.ApiReference
                        ? $"/api-reference/{refPath}"
                        : $"/concepts/{refPath}";

                default: // Refference to directory
                    return null;
            }
        }

        /// <summary>
        /// Converts backslashes to slashes and percent-encodes spaces and commas, e.g. "a\b c,d"
        /// gives "a/b%20c%2Cd".
        /// </summary>
        public static string GetGitHubLink(string gitPath)
        {
            return gitPath
                .Replace('\\', '/')
                .Replace(" ", "%20")
                .Replace(",", "%2C");
        }

        /// <summary>
        /// Replaces {basewidgetpath} with the first three slash-separated segments of each article
        /// id sharing the topic's file (id "a/b/c/d" gives "a/b/c"), then lets GetCommonPath pick
        /// one file.
        /// </summary>
        public static string GetFilePathForWidgetPath(string link, string docPath)
        {
            var reference = GetPossibleWidgetsId(docPath)
                .Select(possibleWidget => link.Replace("{basewidgetpath}", possibleWidget, StringComparison.InvariantCultureIgnoreCase))
                .ToArray();

            return GetCommonPath(reference, GetParentWidgetPath(docPath));
        }

        /// <summary>
        /// Replaces {widgetname} with the third id segment of each article sharing the topic's
        /// file, with a leading "dx" stripped. Only candidates that GetPathById resolves are kept,
        /// and an empty string is returned when none remain.
        /// </summary>
        public static string GetFilePathForWidgetName(string link, string docPath)
        {
            var availableReference = new List<string>();
            foreach (string possibleWidget in GetPossibleWidgetsName(docPath))
            {
                string possibleReference = link.Replace("{widgetname}", possibleWidget, StringComparison.InvariantCultureIgnoreCase);
                if (!string.IsNullOrEmpty(ArticlesProvider.Instance.GetPathById(possibleReference.ToLower())))
                {
                    availableReference.Add(possibleReference);
                }
            }

            if (availableReference.Count == 0)
            {
                return string.Empty;
            }

            return GetCommonPath(availableReference.ToArray(), GetParentWidgetPath(docPath));
        }

        /// <summary>
        /// Builds a sibling file path from the link's last segment. For link
        /// "{currentpath}/#repaint" in "...\api-reference\A\B.md", it returns "\A\repaint.md".
        /// Topics outside api-reference are a fatal error.
        /// </summary>
        public static string GetFilePathForCurrentPath(string link, string docPath)
        {
            if (!docPath.Contains("api-reference"))
            {
                var exception = new Exception("Unknown path");
                Log.Fatal(exception);
                throw exception;
            }

            string parentDir = Path.GetDirectoryName(GetRelativeReferencePath(docPath));
            string fileName = link.Split('/', StringSplitOptions.RemoveEmptyEntries)
                .Last()
                .TrimStart('#');

            return Path.Combine(parentDir, fileName + ".md");
        }

        static IEnumerable<string> GetPossibleWidgetsName(string docPath)
        {
            string relativeReferencePath = GetRelativeReferencePath(docPath);

            return ArticlesProvider.Instance.GetArticlesByFile(relativeReferencePath)
                .Select(a =>
                {
                    // Takes the third segment of the id, so "x/y/dxList/z" yields "dxList", which
                    // then becomes "List".
                    string name = a.Key.Split('/', StringSplitOptions.RemoveEmptyEntries)
                        .Skip(2)
                        .First();

                    return name.StartsWith("dx") ? name.Substring(2) : name;
                });
        }

        static IEnumerable<string> GetPossibleWidgetsId(string docPath)
        {
            string relativeReferencePath = GetRelativeReferencePath(docPath);

            return ArticlesProvider.Instance.GetArticlesByFile(relativeReferencePath)
                .Select(a => string.Join('/', a.Key.Split('/', StringSplitOptions.RemoveEmptyEntries).Take(3)));
        }

        /// <summary>
        /// Joins the first two directory segments of the reference-relative path under DIR_PATH,
        /// e.g. "\A\B\c.md" gives "c:\content\A\B". It returns null when fewer than two segments
        /// exist, which disables the preference in GetCommonPath.
        /// </summary>
        static string GetParentWidgetPath(string docPath)
        {
            string[] referencePath = GetRelativeReferencePath(docPath).Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
            if (referencePath.Length < 2)
            {
                return null;
            }

            string parentDir = string.Join(Path.DirectorySeparatorChar, referencePath.Take(2));
            return Path.Combine(DIR_PATH, parentDir);
        }

        /// <summary>
        /// Returns the text after the last "api-reference" in the path, or the whole path when that
        /// text does not occur.
        /// </summary>
        static string GetRelativeReferencePath(string docPath)
        {
            return docPath.Split("api-reference", StringSplitOptions.RemoveEmptyEntries)
                .Last();
        }

        /// <summary>
        /// Chooses one file from the candidates' semicolon-separated Files lists after mapping each
        /// id through GetXmlId and dropping unknown ones. The first file under the preferred widget
        /// path wins at once. Otherwise files are counted across candidates; for ids A with "x;y"
        /// and B with "y;z", y has count 2 and is returned.
        /// </summary>
        static string GetCommonPath(IEnumerable<string> articleIds, string preferredWidgetPath)
        {
            var countReference = new Dictionary<string, int>();

            var existingArticleIds = articleIds.Select(articleId => ArticlesProvider.Instance.GetXmlId(articleId.ToLowerInvariant()))
                .Where(articleId => ArticlesProvider.Instance.Articles.ContainsKey(articleId));
            foreach(var articleId in existingArticleIds)
            {
                foreach (string path in ArticlesProvider.Instance.Articles.GetValueOrDefault(articleId).Files.Split(';', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (preferredWidgetPath != null && path.StartsWith(preferredWidgetPath))
                    {
                        return path;
                    }

                    if (countReference.ContainsKey(path))
                    {
                        countReference[path]++;
                    }
                    else
                    {
                        countReference.Add(path, 1);
                    }
                }
            }

            if (countReference.Count == 0)
            {
                return string.Empty;
            }

            int maxCount = countReference.Max(o => o.Value);

            // Falls back to one chosen id's own path when no file is shared, or when the number of
            // files tied at the top is at least the number of candidate ids, counting unknown ids
            // too.
            if (maxCount == 1 || countReference.Where(o => o.Value == maxCount).Count() >= articleIds.Count())
            {
                return ArticlesProvider.Instance.GetPathById(ChooseId(existingArticleIds));
            }

            return countReference.Last(o => o.Value == maxCount).Key;
        }

        /// <summary>
        /// Returns null for no ids and the single id when only one exists. Otherwise it returns the
        /// first id naming a default widget, or the first id when none does.
        /// </summary>
        private static string ChooseId(IEnumerable<string> ids)
        {
            if (ids.Count() == 0)
            {
                return null;
            }

            if (ids.Count() == 1)
            {
                return ids.First();
            }

            foreach (string id in ids)
            {
                if (!string.IsNullOrEmpty(_defaultWidgets.FirstOrDefault(defaultWidget => id.Contains(defaultWidget) || id.Contains("dx" + defaultWidget))))
                {
                    return id;
                }
            }

            return ids.First();
        }

        /// <summary>
        /// Removes every case-sensitive occurrence of DIR_PATH, leaving a path that starts with a
        /// separator.
        /// </summary>
        static string RemoveDirPath(string path)
        {
            return path.Replace(DIR_PATH, string.Empty);
        }

        // Root file name == parent directory name, with or without its order prefix
        // "/core/core.md" -> "/core/", "/3 Methods/Methods.md" -> "/3 Methods/"
        static string RemoveRootFile(string path)
        {
            string dirPath = Path.GetDirectoryName(path);
            string fileName = Path.GetFileNameWithoutExtension(path);

            // Compares against the directory's last segment; the file name is escaped so it
            // matches literally, and the optional prefix is up to two lowercase letters and up to
            // three digits followed by one whitespace.
            if (Regex.IsMatch(Path.GetFileName(dirPath), @"^([a-z]{0,2}\d{0,3}\s)?" + Regex.Escape(fileName) + "$"))
            {
                return dirPath;
            }
            return path;
        }
    }
}
