/*
 * Builds an HTML table of deprecated API members and writes it over a markdown topic in the
 * concepts tree. Generate runs a fixed pipeline: the API reference directory becomes an XML
 * content map, its deprecated article elements become ApiContentMapItem objects, these are grouped
 * by component into lists of HTML link fragments, and the groups are rendered as table rows. The
 * public steps take their inputs as arguments, and the version defaults to the one given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.WebSite.ContentMapCreator.ContentMapItems;

namespace DevExtreme.Topics.ExtraFilesGenerator {
    public class DeprecatedApiTopicGenerator {

        /// <summary>
        /// Matched by exact file name anywhere under the concepts directory; the generated table
        /// replaces the whole content of the first match.
        /// </summary>
        const string DEPRECATED_API_FILE_NAME = "1 Deprecated Properties and Methods.md";

        readonly string _apiDir;
        readonly string _version;
        readonly IFileSystem _io;

        public DeprecatedApiTopicGenerator(string apiReferenceDir, string version, IFileSystem io = null) {
            _apiDir = apiReferenceDir;
            _version = version;
            _io = io ?? new FileSystem();
        }

        public void Generate() {
            Log.Info("Generate API Deprecation list");

            XDocument xml = GenerateXml(_apiDir, _io);
            var deprecatedItems = GetDeprecatedItems(xml);
            var deprecatedComponents = GetDeprecationComponentLinks(deprecatedItems);
            string tableHTML = GetHtmlTable(deprecatedComponents);
            string apiFile = GetApiFile(_apiDir, _io);

            _io.File.WriteAllText(apiFile, tableHTML);
        }

        /// <summary>
        /// Builds the map in two steps: ApiContentMapCreator collects items from the reference
        /// directory, then ApiXmlContentMapGenerator turns them into XML whose article elements
        /// GetDeprecatedItems reads.
        /// </summary>
        XDocument GenerateXml(
            string apiReferenceDir = null, IFileSystem io = null) {

            apiReferenceDir = apiReferenceDir ?? _apiDir;
            io = io ?? _io;

            IContentMapItem resourcesContentMapItem = new WebSite.ContentMapCreator.ApiContentMapCreator(io)
                .CreateContentMap(apiReferenceDir);
            return new WebSite.ContentMapCreator.ApiXmlContentMapGenerator(io)
                .CreateXmlContentMap(resourcesContentMapItem, apiReferenceDir, string.Empty);
        }

        /// <summary>
        /// Static, so counts from every instance in the process add up in one counter.
        /// </summary>
        static readonly LogCounter _depPropCounter = Log.CreateCounter("Deprecated property count");

        public IEnumerable<ApiContentMapItem> GetDeprecatedItems(XDocument xDocument) {
            // An article qualifies only if deprecated is exactly "true" (case-sensitive), while
            // root accepts any casing of True; every qualifying article needs id and name
            // attributes, or reading them throws.
            var deprecatedItems = xDocument.Descendants("article")
                .Where(article => article.Attribute("deprecated") != null
                        && article.Attribute("deprecated").Value.Equals("true"))
                .Select(article => {
                    var rootAttribute = article.Attribute("root");
                    var isRoot = rootAttribute != null && rootAttribute.Value.Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase);
                    var idAttribute = article.Attribute("memberId");
                    var memberId = idAttribute != null ? idAttribute.Value : string.Empty;
                    string id = article.Attribute("id").Value;
                    string name = article.Attribute("name").Value;
                    return new ApiContentMapItem {
                        Id = id,
                        Name = name,
                        MemberId = memberId,
                        HasRootFile = isRoot,
                        IsDeprecated = true
                    };
                })
                .Where(item => !item.Id.Contains("/Events/", StringComparison.InvariantCultureIgnoreCase));

            // Count() enumerates the query once just for the counter; the returned sequence stays
            // lazy, so each later enumeration walks the XML again.
            _depPropCounter.Inc(deprecatedItems.Count());

            return deprecatedItems;
        }

        public Dictionary<string, List<string>> GetDeprecationComponentLinks(IEnumerable<ApiContentMapItem> items, string version = null) {
            version = version ?? _version;

            var links = new Dictionary<string, List<string>>();
            foreach (var item in items) {
                // The component is the second '/'-separated segment of Id: for "x/dxFoo/..." it is
                // "dxFoo", which the next step trims to "Foo". An Id without '/' makes First()
                // throw.
                string component = item.Id.Split('/').Skip(1).First();
                if (component.StartsWith("dx")) {
                    component = component.Remove(0, "dx".Length);
                }
                if (!links.ContainsKey(component)) {
                    links.Add(component, new List<string>());
                }

                string link = GetDeprecateLink(item, version);
                links[component].Add(link);
            }

            return links;
        }
        string GetDeprecateLink(ApiContentMapItem item, string version) {
            var result = new StringBuilder();

            // Keeps the MemberId segments between the second and the last: "a.b.c.d.e" gives
            // "c.d", shown in bold as "c.d." before the link; with three or fewer segments nothing
            // is prepended.
            var parentItems = string.Join('.', item.MemberId.Split('.').Skip(2).Reverse().Skip(1).Reverse());
            if (!string.IsNullOrEmpty(parentItems)) {
                result.Append("<b>" + parentItems + ".</b>");
            }

            const string linkPrefix = "https://docs.example/Documentation";

            version = version.Replace('.', '_');
            string memberLinkId = item.Id.Replace(' ', '_');

            string link = $"{linkPrefix}/{version}/ApiReference/{memberLinkId}";
            // A link ending in "/Configuration/text" for Name "text" becomes
            // "/Configuration/#text". If Name contains a space, the underscored link no longer
            // contains it, so no '#' is inserted.
            if (!item.HasRootFile) {
                // Only the last occurrence of the name, the link's last segment, becomes an anchor.
                var nameIndex = link.LastIndexOf(item.Name);
                if (nameIndex >= 0) link = link.Insert(nameIndex, "#");
            }

            result.Append("<a href=\"" + link + "\">" + item.Name + "</a>");

            return result.ToString();
        }

        public string GetHtmlTable(Dictionary<string, List<string>> deprecatedComponents) {
            var result = new StringBuilder();
            result.AppendLine("<table class=\"dx-table\">");

            result.AppendLine("<tr>");
            result.AppendLine("<th>Component</th>");
            result.AppendLine("<th>API Member</th>");
            result.AppendLine("</tr>");

            // One row per component, with all of that component's links in a single cell separated
            // by <br>.
            foreach (string component in deprecatedComponents.Keys) {
                List<string> items = deprecatedComponents[component];
                result.AppendLine("<tr>");
                result.AppendLine("<td>" + component + "</td>");
                result.AppendLine("<td>" + string.Join("<br>", items) + "</td>");
                result.AppendLine("</tr>");
            }

            result.AppendLine("</table>");

            return result.ToString().Trim();
        }

        string GetApiFile(
            string apiDir,
            IFileSystem io
        ) {
            // The concepts directory is looked up in the parent of apiDir; if apiDir ends with a
            // separator, GetDirectoryName returns apiDir itself and concepts is searched inside
            // it.
            var directoryInfo = Path.GetDirectoryName(apiDir);
            var conceptsPath = Path.Join(directoryInfo, "concepts");
            var list = io.Directory.GetFiles(conceptsPath, DEPRECATED_API_FILE_NAME, SearchOption.AllDirectories);
            // Null when nothing matches; with several matches the first one the search returns is
            // used.
            return list.FirstOrDefault();
        }
    }
}
