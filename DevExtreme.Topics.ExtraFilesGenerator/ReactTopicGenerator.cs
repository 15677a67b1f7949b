/*
 * Creates, for every template topic in the API reference, two companion markdown topics, a
 * rendering-function alias and a custom-component alias, saved in the template's directory. Topics
 * are loaded once in the constructor; Generate filters that snapshot for templates, builds a pair
 * of TopicFileAdapter objects per template, saves them, and then deletes other loaded topics that
 * look like such aliases. The new topics' ids, file names and descriptions are all derived from
 * the template's id and path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.Topics.Generator.TopicParsing;
using DevExtreme.WebSite.LinksConverter.LinkHelper.Convert;

namespace DevExtreme.Topics.ExtraFilesGenerator {

    /// <summary>
    /// Member names are used verbatim as id and file name suffixes and in the alias recognition
    /// test, so renaming one changes both the generated files and which topics get deleted.
    /// </summary>
    public enum ReactTopic {
        Render,
        Component
    }

    public class ReactTopicGenerator {

        readonly IFileSystem _io;
        readonly TopicProvider _topicProvider;

        /// <summary>
        /// Each git reference is a markdown link target and the matching site reference its quoted
        /// title in the descriptions built by GetTopicAttrs.
        /// </summary>
        const string RENDERING_SITE_REFERENCE = "/Documentation/Guide/React_Components/Component_Configuration_Syntax/#Markup_Customization/Using_a_Rendering_Function";
        const string RENDERING_GIT_REFERENCE = "/concepts/50%20React%20Components/40%20Component%20Configuration%20Syntax/55%20Markup%20Customization/3%20Using%20a%20Rendering%20Function.md";
        const string CUSTOM_SITE_REFERENCE = "/Documentation/Guide/React_Components/Component_Configuration_Syntax/#Markup_Customization/Using_a_Custom_Component";
        const string CUSTOM_GIT_REFERENCE = "/concepts/50%20React%20Components/40%20Component%20Configuration%20Syntax/55%20Markup%20Customization/5%20Using%20a%20Custom%20Component.md";

        static readonly LogCounter _topicsCounter = Log.CreateCounter("React topic count");

        public ReactTopicGenerator(string apiReferenceDir, IFileSystem io = null) {
            _io = io ?? new FileSystem();
            _topicProvider = new TopicProvider(_io, apiReferenceDir);
            // Topics is filled only here, so Generate works on the files present at construction.
            _topicProvider.LoadTopics();
        }

        public void Generate() {
            Log.Info("Generate React extra topics");

            var templateTopics = GetTemplateTopics(_topicProvider.Topics);
            var reactTopicFiles = GetReactTopics(templateTopics);
            foreach (var topic in reactTopicFiles) {
                topic.SaveFile(_io);
            }

            var reactTopicPaths = reactTopicFiles.Select(topic => topic.FilePath);
            // A loaded topic is deleted only if its path was not just written and
            // IsReactAdditionalTopic accepts it; since Topics predates the saves, freshly written
            // files are never deleted.
            var deletedTopics = GetFilesToDelete(reactTopicPaths, _topicProvider.Topics);
            foreach (var deletedFile in deletedTopics) {
                _io.File.Delete(deletedFile);
            }
        }

        public Dictionary<string, Dictionary<string, string>> GetTemplateTopics(IEnumerable<TopicFileAdapter> topics) {
            var topicParser = new TopicParser();
            // A topic is a template only if its file name without extension ends with "template"
            // in any casing and its type attribute is exactly "template"; every topic's attributes
            // are parsed before filtering.
            return topics.Select(t => new KeyValuePair<string, Dictionary<string, string>>(t.FilePath, topicParser.GetAttributes(t.FileContent)))
                .Where(p => Path.GetFileNameWithoutExtension(p.Key).EndsWith("template", StringComparison.InvariantCultureIgnoreCase))
                .Where(p => p.Value.ContainsKey("type") && p.Value["type"].Equals("template"))
                .ToDictionary();
        }

        public IEnumerable<TopicFileAdapter> GetReactTopics(Dictionary<string, Dictionary<string, string>> topics) {
            var result = new List<TopicFileAdapter>();
            foreach (var topicPath in topics.Keys) {
                var topicAttrs = topics[topicPath];
                var reactTopics = GetReactTopicAdapter(topicAttrs, topicPath);
                result.AddRange(reactTopics);
            }
            return result;
        }

        IEnumerable<TopicFileAdapter> GetReactTopicAdapter(Dictionary<string, string> attrsTopic, string topicPath) {
            var renderingAttrs = GetTopicAttrs(attrsTopic, topicPath, ReactTopic.Render);

            var customComponentAttrs = GetTopicAttrs(attrsTopic, topicPath, ReactTopic.Component);

            var renderingPath = GetTopicPath(attrsTopic, topicPath, ReactTopic.Render);
            var componentPath = GetTopicPath(attrsTopic, topicPath, ReactTopic.Component);

            // An existing alias file's text is read and handed to the adapter; for a new file the
            // content is null.
            string renderingContent = _io.File.Exists(renderingPath) ? _io.File.ReadAllText(renderingPath) : null;
            string componentContent = _io.File.Exists(componentPath) ? _io.File.ReadAllText(componentPath) : null;

            var renderingTopic = new TopicFileAdapter(renderingPath, renderingAttrs, renderingContent);
            var componentTopic = new TopicFileAdapter(componentPath, customComponentAttrs, componentContent);

            Log.Debug("Create react topic for: " + topicPath);

            // Counts two topics per template, whether the files are new or already existed.
            _topicsCounter.Inc(2);

            return new TopicFileAdapter[] { renderingTopic, componentTopic };
        }

        Dictionary<string, string> GetTopicAttrs(Dictionary<string, string> attrs, string topicPath, ReactTopic type) {
            string templateId = attrs["id"];
            var topicAttrs = new Dictionary<string, string> {
                { "id", GetTemplateName(templateId, type) }
            };

            // Either dep or deprecated on the template marks both aliases deprecated; hidden is
            // carried over the same way, both with empty values.
            if (attrs.ContainsKey("dep") || attrs.ContainsKey("deprecated")) {
                topicAttrs.Add("deprecated", string.Empty);
            }
            if (attrs.ContainsKey("hidden")) {
                topicAttrs.Add("hidden", string.Empty);
            }

            var shortTemplateName = templateId.Split('.').Last();
            // The short name is the id's last dot segment; the link title is a site anchor for it
            // under the {currentpath} placeholder.
            string shortDescription = $"An alias for the [{shortTemplateName}](" + GetGitLink(topicPath) + $" '{GetSiteLink(shortTemplateName)}') property specified in React.";
            string description = type == ReactTopic.Render
                ? $"Accepts a rendering function. Refer to [Using a Rendering Function]({RENDERING_GIT_REFERENCE} '{RENDERING_SITE_REFERENCE}') for more information."
                : $"Accepts a custom component. Refer to [Using a Custom Component]({CUSTOM_GIT_REFERENCE} '{CUSTOM_SITE_REFERENCE}') for more information.";
            topicAttrs.Add("shortDescription", shortDescription + " " + description);
            topicAttrs.Add("fullDescription", "[tags] react");

            return topicAttrs;
        }

        string GetTopicPath(Dictionary<string, string> attrs, string topicPath, ReactTopic type) {
            string dir = Path.GetDirectoryName(topicPath);
            var currentTemplateName = GetShortTemplateName(attrs["id"], type) + ".md";
            return Path.Join(dir, currentTemplateName);
        }

        string GetShortTemplateName(string templateId, ReactTopic type) {
            return GetTemplateName(templateId, type).Split('.').Last();
        }

        string GetTemplateName(string templateId, ReactTopic type) {
            var typeName = type.ToString();
            // Every occurrence of "template" is removed, in any casing. "a.itemTemplate" gives
            // "a.itemRender" and "a.itemComponent"; "a.template" leaves an empty last segment, so
            // the lowercase name is used, "a.render"; an id of just "template" gives "render" or
            // "component".
            var shortName = templateId.Replace("template", string.Empty, StringComparison.InvariantCultureIgnoreCase);
            return !string.IsNullOrEmpty(shortName)
                ? shortName + (string.IsNullOrEmpty(shortName.Split('.').Last()) ? typeName.ToLowerInvariant() : typeName)
                : typeName.ToLowerInvariant();
        }

        string GetGitLink(string topicPath) {
            // Keeps the path after its last "api-reference" and prefixes "/api-reference" before
            // conversion; a path without that text is appended whole.
            return ConvertLinkHelper.GetGitHubLink("/api-reference" + topicPath.Split("api-reference").Last());
        }

        string GetSiteLink(string templateId) {
            // Doubled braces emit a literal {currentpath} placeholder, not an interpolated value.
            return $"{{currentpath}}/#{templateId}";
        }

        bool IsReactAdditionalTopic(TopicFileAdapter topic) {
            var attrs = new TopicParser().GetAttributes(topic.FileContent);
            // Topics with module or default attributes, or without an id, are never treated as
            // generated aliases.
            if (!attrs.ContainsKey("id") || attrs.ContainsKey("module") || attrs.ContainsKey("default")) {
                return false;
            }

            string id = attrs["id"];
            // Any other topic whose id ends with Render or Component in any casing qualifies,
            // whether or not this generator produced it.
            if (id.EndsWith(ReactTopic.Render.ToString(), StringComparison.InvariantCultureIgnoreCase)
                || id.EndsWith(ReactTopic.Component.ToString(), StringComparison.InvariantCultureIgnoreCase)) {
                return true;
            }

            return false;
        }

        public IEnumerable<string> GetFilesToDelete(IEnumerable<string> reactTopicPaths, IEnumerable<TopicFileAdapter> topics) {
            return topics.Where(topic => !reactTopicPaths.Contains(topic.FilePath))
                    .Where(IsReactAdditionalTopic)
                    .Select(topic => topic.FilePath);
        }
    }
}
