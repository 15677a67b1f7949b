/*
 * Loads Markdown topic files from the API reference directory, keys them by their normalized id
 * attribute and applies their attributes to hierarchical members. Files without an id are skipped,
 * and attribute names are filtered through allowedAttrsRegex at load time. Short descriptions and
 * deprecation notes are written straight onto the member, and every other attribute goes to
 * UnmanagedAttrProcessed subscribers. A topic can import attributes from other topic files through
 * HTML comments, which GetResolvedTopicAttributes resolves by substituting %name% placeholders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Declarations.Helpers;

namespace DevExtreme.Topics.Generator.TopicParsing {

    public class TopicProvider {
        public const string ATTR_DEPRECATED = "deprecated";
        public const string ATTR_DESCRIPTION = "shortDescription";
        public const string ATTR_FULL_DESCRIPTION = "fullDescription";
        public const string ATTR_FIRED_EVENTS = "firedEvents";

        public event Action<HierarchicalMember, string, string> UnmanagedAttrProcessed;
        public event Action<string, string> TopicLoaded;
        /// <summary>
        /// Attribute names kept after loading: names ending in description or Description, a few
        /// exact names, and names ending in .deprecated. All other attributes are dropped before
        /// topics are stored.
        /// </summary>
        public static readonly Regex allowedAttrsRegex = new Regex(".*[d|D]escription$|^inlineType$|^widgettree$|^lib$|^inheritsType$|^hidePropertyOf$|^deprecated$|\\.deprecated$", RegexOptions.Compiled);

        readonly IFileSystem _io;
        readonly string _apiReferenceDir;

        IReadOnlyDictionary<string, TopicFileAdapter> _topics;
        /// <summary>
        /// Matches a placeholder comment such as &lt;!-- %name% --&gt; at the start of a line; the
        /// attr group captures the attribute name to pull from an imported topic.
        /// </summary>
        readonly Regex importVariableRegex = new Regex("^<!-- %(?<attr>.*?)% -->", RegexOptions.Multiline | RegexOptions.Compiled);
        /// <summary>
        /// Matches comments such as &lt;!-- import {a, b} from 'x.md' --&gt; or &lt;!-- import *
        /// from "x.md" --&gt;. The backreference makes the closing quote match the opening one, and
        /// path captures the text between them.
        /// </summary>
        readonly Regex importRegex = new Regex(@"^<!-- import (?<attrs>({.*}|\*)?) from (""|')(?<path>.*)\2 -->", RegexOptions.Multiline | RegexOptions.Compiled);

        public TopicProvider(IFileSystem io, string apiReferenceDir) {
            _topics = new Dictionary<string, TopicFileAdapter>();
            _io = io;
            _apiReferenceDir = apiReferenceDir;
        }

        /// <summary>
        /// Builds a provider over ready-made topics; _io and _apiReferenceDir stay null, so
        /// LoadTopics returns at once.
        /// </summary>
        public TopicProvider(IReadOnlyDictionary<string, TopicFileAdapter> topics) {
            _topics = topics;
        }

        public IEnumerable<TopicFileAdapter> Topics { get => _topics.Values; }

        public void LoadTopics() {
            if (_apiReferenceDir is null) return;

            Log.Info("Loading topics");
            var newTopics = new Dictionary<string, TopicFileAdapter>();
            var topicFiles = _io.Directory.EnumerateFiles(_apiReferenceDir, "*.md", SearchOption.AllDirectories);
            int count = 0, progress = 0;
            var sw = Stopwatch.StartNew();

            foreach (var file in topicFiles) {
                var topicFile = TopicFileAdapter.LoadFile(_io, file);
                // Files without an id are neither stored nor reported through TopicLoaded.
                if(!topicFile.Attributes.ContainsKey("id")) {
                    continue;
                }

                // The id is converted from the old options naming convention so that
                // LoadDescriptionsIfExists can find the topic by a member's full name.
                var key = Patches.ConvertOptionsNameFromOldConvention(topicFile.Attributes["id"]);
                topicFile.Attributes = topicFile.Attributes.Where(a => allowedAttrsRegex.IsMatch(a.Key)).ToDictionary();
                // Add throws if two files normalize to the same key.
                newTopics.Add(key, topicFile);
                TopicLoaded?.Invoke(key, file);
                count++;
                progress++;

                // A debug line is written after every 100 topics and times that batch; at count
                // 300 it reports #0201-0300.
                if (progress % 100 == 0) {
                    Log.Debug($"Topics #{(count - 99):D4}-{count:D4} loaded in { sw.ElapsedMilliseconds / 1000.0} sec");
                    sw.Restart();
                }
            }
            sw.Stop();
            Log.Debug($"Topics #{count - 99}-{count} loaded in { sw.ElapsedMilliseconds / 1000.0} sec");

            // The new dictionary replaces the old one only after every file has loaded, so an
            // exception midway leaves the previous topics in place.
            _topics = newTopics;
            Log.Info($"{count} topic files loaded in Total");
        }

        private IReadOnlyDictionary<string, string> GetImportedAttributes(Dictionary<string, string[]> importedTopics) {
            Dictionary<string, string> importedAttributes = new Dictionary<string, string>();
            foreach (var importedTopic in importedTopics) {
                // isAll is true for an import * statement, which GetImportedTopics stores as the
                // single entry "*".
                var isAll = importedTopic.Value.Contains("*");
                // The imported topic is found among loaded topics by file-path suffix, or else
                // read from disk. Its own imports are resolved recursively through
                // GetResolvedTopicAttributes.
                var topicAttributes = GetResolvedTopicAttributes(_topics.SingleOrDefault(t => t.Value.FilePath.EndsWith(importedTopic.Key)).Value ?? LoadAttributesFromFile(importedTopic.Key));

                var attributes = isAll ? topicAttributes : importedTopic.Value.ToDictionary(v => v, v => GetAttrValue(v, topicAttributes));
                foreach (var attribute in attributes) {
                    // Add throws if two imports supply the same attribute name.
                    importedAttributes.Add(attribute.Key, attribute.Value);
                }
            }
            return importedAttributes;
        }

        public IReadOnlyDictionary<string, string> GetResolvedTopicAttributes(TopicFileAdapter topic) {
            var importedTopics = GetImportedTopics(topic.FileContent);

            // Without import comments, the stored attributes are returned unchanged.
            if (importedTopics == null)
                return topic.Attributes;

            var importedAttributes = GetImportedAttributes(importedTopics);

            return topic.Attributes.ToDictionary(attrValue => {
                // Each placeholder in a value is replaced with the imported attribute of that
                // name, or with name.description if there is none, as GetAttrValue decides.
                foreach (Match variable in importVariableRegex.Matches(attrValue)) {
                    var attrName = variable.Groups["attr"].Value;
                    var attrFromImport = GetAttrValue(attrName, importedAttributes);

                    attrValue = attrValue.Replace(variable.Value, attrFromImport);
                }
                return attrValue;
            });
        }

        private Dictionary<string, string[]> GetImportedTopics(string fileContent) {
            if (string.IsNullOrEmpty(fileContent))
                return null;

            var imports = importRegex.Matches(fileContent);
            if (imports.Count == 0)
                return null;

            var importedTopics = new Dictionary<string, string[]>();

            foreach (Match import in imports) {
                var attrs = import.Groups["attrs"].Value;
                // Keys are the import paths with any leftover quotes trimmed. A brace list such as
                // {a, b} becomes ["a", "b"], and * is kept as a one-element array.
                importedTopics.Add(import.Groups["path"].Value.Trim('"').Trim('\''), attrs.Equals("*") ?
                    new string[] { attrs } :
                    attrs.Trim('{', '}').Split(',').Select(a => a.Trim()).ToArray());
            }

            return importedTopics;
        }

        public void AddMemberDescriptions(IEnumerable<HierarchicalMember> members) {
            Log.Debug("Add member descriptions");

            foreach (var member in members) {
                // Members without a DocID or a name are skipped.
                if (!String.IsNullOrEmpty(member.DocID) && !String.IsNullOrEmpty(member.Name))
                    LoadDescriptionsIfExists(member);
            }
        }

        public void LoadDescriptionsIfExists(HierarchicalMember member) {
            var key = member.GetFullName();
            // Members with no matching topic are left unchanged.
            if (_topics.ContainsKey(key)) {
                AddDescriptionsToMember(member);
            }
        }

        private void AddDescriptionsToMember(HierarchicalMember member) {
            var attrs = _topics[member.GetFullName()].Attributes;
            foreach (var key in attrs.Keys) {
                ProcessAttr(member, key, attrs[key]);
            }
        }

        protected void ProcessAttr(HierarchicalMember member, string name, string value) {
            switch(name){
                case ATTR_DESCRIPTION: 
                    member.Description = value;
                    break;
                case ATTR_DEPRECATED:
                    member.DeprecationNote = value;
                    break;
                default:
                    UnmanagedAttrProcessed?.Invoke(member, name, value);
                    break;
            }
        }

        private TopicFileAdapter LoadAttributesFromFile(string fileName) {
            fileName = fileName.ToSystemPath();
            // Imported paths are resolved against Path.GetDirectoryName of the API reference
            // directory, which is its parent unless the path ends with a separator.
            var filePath = Path.Combine(Path.GetDirectoryName(_apiReferenceDir), fileName);

            if (!_io.File.Exists(filePath))
                throw new Exception("Improted file not found: " + fileName);

            return TopicFileAdapter.LoadFile(_io, filePath);
        }

        private string GetAttrValue(string attrName, IReadOnlyDictionary<string, string> attrs) {
            // Tries the name first and then name.description; if neither exists, the indexer
            // throws KeyNotFoundException.
            return attrs.ContainsKey(attrName) ? attrs[attrName] : attrs[attrName + ".description"];
        }
    }
}
