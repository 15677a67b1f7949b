/*
 * Maps module names to export names, read from a tree of markdown pages. Each .md file under the
 * guide path gives a slash-joined module name, taken from its relative path, and the italic bullet
 * words in its text as exports.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Topics.ModulesGuideValidator.ModuleDataProviders {
    public class DocModuleProvider: IModuleDataProvider {
        /// <summary>
        /// Drops an optional leading lowercase-alphanumeric word and space, so "10 button" yields
        /// "button".
        /// </summary>
        Regex entryNameRegex = new Regex(@"([a-z0-9]+ )?(?<name>.*)", RegexOptions.Compiled);
        /// <summary>
        /// Matches a line that starts with "- *word*" and captures the italic word as one export.
        /// </summary>
        Regex exportRegex = new Regex(@"\n- \*(?<export>\w+)\*", RegexOptions.Compiled);
        readonly string _guidePath;
        readonly IFileSystem _io;

        public DocModuleProvider(string modulesGuidePath, IFileSystem io) {
            _io = io;
            _guidePath = modulesGuidePath;
        }

        public Dictionary<string, IEnumerable<string>> GetModulesData() {
            // Escaping makes the guide path match literally; the name group is the relative path
            // without the .md extension.
            var moduleRegex = new Regex(Regex.Escape(_guidePath) + @"[\\/]?(?<name>.*)\.md");
            string guideName = GetEntryName(Path.GetFileName(_guidePath));
            return _io.Directory.EnumerateFiles(_guidePath, "*.md", SearchOption.AllDirectories)
                .Select(f => {
                    var moduleName = GetModuleName(moduleRegex, f);
                    var moduleExports = GetModuleExports(f);
                    return KeyValuePair.Create(moduleName, moduleExports);
                })
                .Where(p => p.Key != guideName && p.Value.Any())
                .ToDictionary();
        }

        string GetModuleName(Regex moduleRegex, string fileName) {
            var parts = moduleRegex.Match(fileName).Groups["name"].Value.Split('/', '\\')
                .Select(p => GetEntryName(p));

            // A page named like its folder stands for that folder: "ui/button/button" becomes
            // "ui/button".
            if(parts.Count() > 1 && parts.TakeLast(2).Distinct().Count() == 1)
                return string.Join('/', parts.SkipLast(1));
            // Trim removes slashes left by empty segments.
            return string.Join('/', parts).Trim('/');
        }

        IEnumerable<string> GetModuleExports(string fileName) {
            string text = _io.File.ReadAllText(fileName);
            return exportRegex.Matches(text).Select(m => m.Groups["export"].Value);
        }

        string GetEntryName(string pathPart)
            => entryNameRegex.Match(pathPart).Groups["name"].Value;
    }
}
