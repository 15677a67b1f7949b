/*
 * Reports documentation gaps to the readme log: members whose description or parameter texts are
 * empty or still hold the placeholder, and topic files never marked as processed. Callers record
 * each handled file with AddProcessedFile, and FindUnprocessedFiles runs afterwards to list the
 * rest as files to delete. Empty-description checks also raise the counters kept on Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Diagnostics;


namespace DevExtreme.Topics.Generator {
    public class UpdateMonitor : IUpdateMonitor {
        private readonly ICollection<string> _processedFiles;
        private readonly string _apiReferenceDir;

        struct EmptyDescriptionEntry {
            public readonly string Path;
            public readonly IReadOnlyCollection<string> EmptyAttrs;

            public EmptyDescriptionEntry(string path, IReadOnlyCollection<string> emptyAttrs) {
                Path = path;
                EmptyAttrs = emptyAttrs;
            }
        }

        public UpdateMonitor(string apiReferenceDir) {
            _processedFiles = new HashSet<string>();
            _apiReferenceDir = apiReferenceDir;
        }

        public void CheckForEmptyDescriptions(HierarchicalMember member, IReadOnlyCollection<ParamInfo> actualAttrs, string filePath) {
            // Default-value members and hidden members are not checked at all.
            if(member.DocExt().IsDefaultValueMember)
                return;

            if(member.IsHidden)
                return;

            var badEntries = FindEmptyDescriptions(member, actualAttrs);
            if (badEntries.Count > 0) {
                filePath = GetRelativePath(filePath);
                // Duplicate attribute names are printed once, but the counter below adds every
                // entry, duplicates included.
                Log.Readme($"- {filePath}: {String.Join(", ", badEntries.Distinct())}");

                Log.countEmptyTopics++;
                Log.countEmptyDescriptions += badEntries.Count;
            }
        }

        public IReadOnlyCollection<string> FindEmptyDescriptions(HierarchicalMember member, IReadOnlyCollection<ParamInfo> actualAttrs) {
            var badEntries = new List<string>();
            
            // Only non-deprecated widget members must have a short description, and a description
            // that still contains the placeholder counts as empty.
            if (!member.IsDeprecated && member is WidgetMember) {
                if (String.IsNullOrEmpty(member.Description) || member.Description.Contains(FileStructureGenerator.DESCRIPTION_PLACEHOLDER)){
                    badEntries.Add("shortDescription");
                }
            }
             
            foreach (var attr in actualAttrs) {
                if(String.IsNullOrEmpty(attr.Value) || attr.Value.Contains(FileStructureGenerator.DESCRIPTION_PLACEHOLDER)) {
                    badEntries.Add(attr.Name);
                }
            }
            return badEntries;
        }

        public void AddProcessedFile(string fileName) {
            if (!_processedFiles.Contains(fileName))
                _processedFiles.Add(fileName);
        }

        public void FindUnprocessedFiles(IEnumerable<string> pathsToTopicsWithId) {
            Log.Readme("## Files to delete");

            var unprocessedFiles =
                pathsToTopicsWithId
                    .Where(v => !_processedFiles.Contains(v))
                    .Where(v => !(v.ToLowerInvariant().EndsWith("component.md") || v.ToLowerInvariant().EndsWith("render.md")));

            foreach (var fileName in unprocessedFiles)
                Log.Readme($"- {fileName}");
        }

        private string GetRelativePath(string fullPath) {
            // Strips the API reference directory prefix, compared case-insensitively in the
            // current culture; with dir C:\docs, C:\docs\x.md becomes \x.md.
            if(fullPath.StartsWith(_apiReferenceDir, StringComparison.CurrentCultureIgnoreCase))
                return fullPath.Substring(_apiReferenceDir.Length);
            return fullPath;
        }
    }
}
