/*
 * Turns the filtered member list into topic files on disk in three passes. The first pass resolves
 * each member's path and reuses the topic already parsed by the topic provider, or loads it from
 * that path. The second pass replaces each topic's attributes with the exporter's output,
 * registers them for description inheritance and saves the file. The third pass resolves inherited
 * descriptions, reports empty ones for topics outside hidden folders and feeds the optional
 * descriptions provider. Last, any missing directory root topics are created with a placeholder
 * short description, and the descriptions file is written.
 */
using DevExtreme.Declarations;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Topics.Generator.Infrastructure;
using DevExtreme.Topics.Generator.Export;
using DevExtreme.Topics.Generator.PathResolution;
using DevExtreme.Topics.Generator.TopicParsing;
using System.Collections.Concurrent;

namespace DevExtreme.Topics.Generator {
    public class FileStructureGenerator {

        /// <summary>
        /// Captures everything after the first "_hidden" directory segment, with either slash
        /// style; for example "docs/_hidden/Foo/Bar.md" gives "Foo/Bar.md".
        /// </summary>
        private static readonly Regex _hiddenRegex = new Regex(@"[\/\\]_hidden[\/\\](?<path>.*)", RegexOptions.Compiled);
        private IReadOnlyList<HierarchicalMember> _members;
        private readonly IReadOnlyDictionary<string, TypeMeta> _tsTypes;
        private IUpdateMonitor _updateMonitor;
        private IFileSystem _io;
        private IPathProvider _pathProvider;
        private TopicProvider _topicProvider;
        private readonly IMemberExporter _memberExporter;
        private readonly string[] _attrsRequiredInNewFiles;
        private readonly string _descriptionsPath;

        private const string HIDDEN_FOLDER = "_hidden";
        public const string DESCRIPTION_PLACEHOLDER = "<!-- Description goes here -->";
        public FileStructureGenerator(
            IUpdateMonitor updateMonitor,
            IFileSystem fileIoProvider,
            IReadOnlyList<HierarchicalMember> members,
            IReadOnlyDictionary<string, TypeMeta> tsTypes,
            IPathProvider pathProvider,
            IMemberExporter memberExporter,
            Func<HierarchicalMember, bool> generatorFilter,
            TopicProvider topicProvider,
            string descriptionsPath = null
        ) {
            _updateMonitor = updateMonitor;
            // A null filter keeps the caller's list as is; otherwise the filtered copy is taken
            // once, here.
            _members = generatorFilter != null ? members.Where(generatorFilter).ToArray() : members;
            _tsTypes = tsTypes;
            _io = fileIoProvider;
            _pathProvider = pathProvider;
            _memberExporter = memberExporter;
            _topicProvider = topicProvider;
            _descriptionsPath = descriptionsPath;
            _attrsRequiredInNewFiles = new string[] { "shortDescription", "fullDescription" };
        }

        public void GenerateFiles() {

            Log.Info("Generating content...");

            var processedTopics = new List<(HierarchicalMember, TopicFileAdapter)>();
            // Built only when a descriptions path is given; when it is null, the later
            // null-conditional calls do nothing.
            var descrProvider = string.IsNullOrEmpty(_descriptionsPath) ? null : new DescriptionsProvider(_descriptionsPath, _topicProvider, _io);
            var inheritResolver = new DescriptionInheritanceResolver();

            foreach(var member in _members) {
                var filePath = _pathProvider.GetPath(member);
                // Members without a resolved path are dropped silently and are not reported to the
                // update monitor.
                if(string.IsNullOrEmpty(filePath)) {
                    continue;
                }
                // Options members have their path marked as processed, but no topic is loaded or
                // written for them.
                if(member.IsOptionsMember()) {
                    _updateMonitor.AddProcessedFile(filePath);
                    continue;
                }
                // Matches on the exact path string, so a topic the provider parsed under
                // differently written path text is loaded again from disk.
                var topic = _topicProvider.Topics.FirstOrDefault(t => t.FilePath == filePath)
                    ?? TopicFileAdapter.LoadFile(_io, filePath);

                processedTopics.Add((member, topic));
            }

            Log.Info("Saving to disk...");

            foreach(var (member, topic) in processedTopics) {
                var topicDir = Path.GetDirectoryName(topic.FilePath);
                _io.EnsureDir(topicDir);

                var topicPath = topic.FilePath;
                _updateMonitor.AddProcessedFile(topicPath);

                // The exporter's attributes replace whatever the topic held before; ToDictionary
                // throws if the exporter yields the same name twice.
                var docIgnoredAttrs = _memberExporter.EnumerateAttrs(member, topicPath, _io)
                    .ToDictionary(a => a.Name, a => a.Value);
                topic.Attributes = docIgnoredAttrs;

                // Every member is registered before the next loop resolves anything, so a
                // description inherited from a later member is still found.
                inheritResolver.Register(member, docIgnoredAttrs);
                SaveFile(topic);
            }

            Log.Readme("## Empty descriptions");
            foreach(var (member, topic) in processedTopics) {
                var descriptions = inheritResolver.ResolveDescriptions(member);
                // Topics inside hidden folders (see IsFileHidden) are left out of the
                // empty-description report.
                if(!IsFileHidden(topic.FilePath)) {
                    _updateMonitor.CheckForEmptyDescriptions(member, descriptions.ToArray(), topic.FilePath);
                }
                descrProvider?.RegisterTopic(member, topic);
            }
            Log.Readme($"\nFound **{Log.countEmptyDescriptions}** empty descriptions in **{Log.countEmptyTopics}** topics");

            // Runs after all topics are saved, so any root topic written above counts as existing
            // and is left alone.
            EnsureWidgetDirRootTopics(_pathProvider.DirSpecialPaths);
            descrProvider?.GenerateDescriptionsFile();
        }

        /// <summary>
        /// True when the file sits directly in a "_hidden" folder, or when the path below "_hidden"
        /// contains the first folder's name plus ".md". For example, "_hidden/Foo.md" and
        /// "_hidden/Foo/Foo.md" are hidden, but "_hidden/Foo/Bar.md" is not.
        /// </summary>
        private static bool IsFileHidden(string filePath) {
            if(!new Regex(@$"[\/\\]{HIDDEN_FOLDER}[\/\\]").IsMatch(filePath)) {
                return false;
            }
            var pathInfo = _hiddenRegex.Match(filePath).Groups["path"].Value;
            if(pathInfo.Count(l => l == Path.DirectorySeparatorChar) == 0) {
                return true;
            }
            var firstDir = pathInfo.Split(Path.DirectorySeparatorChar)
                .First();
            if(pathInfo.Contains(firstDir + ".md")) {
                return true;
            }
            return false;
        }

        private void SaveFile(TopicFileAdapter topic) {

            // On a file system that ignores case, Exists is true for "a.md" when the disk holds
            // "A.md". Enumeration returns the name as stored on disk, and a mismatch deletes that
            // file so the save writes the new casing. Errors are only logged as warnings.
            void deleteFileIfCaseDiffers(string filePath) {
                if(!_io.File.Exists(filePath)) {
                    return;
                }
                try {
                    // will not replace a.md with A.md
                    var fileInDirEntry = _io.Directory.EnumerateFiles(_io.Path.GetDirectoryName(filePath), _io.Path.GetFileName(filePath)).First();
                    if(_io.Path.GetFileName(fileInDirEntry) != _io.Path.GetFileName(filePath)) {
                        _io.File.Delete(filePath);
                    }
                }
                catch(Exception ex) {
                    Log.Warn(ex, "Error while deleting file: '" + filePath + "'");
                }
            }

            deleteFileIfCaseDiffers(topic.FilePath);
            try {
                var dir = _io.Path.GetDirectoryName(topic.FilePath);
                if(!_io.Directory.Exists(dir)) {
                    _io.Directory.CreateDirectory(dir);
                }
                topic.SaveFile(_io);
            }
            catch(Exception ex) {
                Log.Fatal(ex, "Error while saving '" + topic.FilePath + "'");
                throw;
            }
        }

        /// <summary>
        /// Only paths with no existing file are written; existing root topics keep their content.
        /// </summary>
        private void EnsureWidgetDirRootTopics(IReadOnlyList<string> dirSpecialPaths) {
            foreach(var dirRootTopicPath in dirSpecialPaths) {
                if(_io.File.Exists(dirRootTopicPath)) {
                    continue;
                }
                var topic = TopicFileAdapter.LoadFile(_io, dirRootTopicPath);
                topic.Attributes.Add("shortDescription", DESCRIPTION_PLACEHOLDER);
                topic.SaveFile(_io);
            }
        }
    }
}
