/*
 * Typed accessors over command-line arguments for the tools. Each method reads one key through
 * ReadArg and can record that key as required. It then resolves the value as a path with
 * PathHelper.GetFullPath against WorkDir or ArtifactsDir and runs an existence check. Subclasses
 * decide what reading and checking mean. The check methods return nothing, so a subclass can
 * collect failures and report them after all accessors have run instead of stopping at the first.
 * Fixed-name artifact files are exposed as properties with no checks.
 */
using System;
using System.Text.RegularExpressions;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Infrastructure.Cli {
    public abstract class Args {
        /// <summary>
        /// Returns the raw value for a key; callers treat a null and an empty result alike as "not
        /// given".
        /// </summary>
        protected abstract string ReadArg(string key);

        /// <summary>
        /// Called only when an accessor's required flag is set; descr is the human-readable text
        /// used in the missing-argument report.
        /// </summary>
        protected abstract void CheckRequiredArg(string key, string descr);

        protected abstract void CheckDirExists(string path);

        protected abstract void CheckFileExists(string path);

        
        public string ToolsVersion()
        {
            return ReadArg("tools-version");
        }
        
        public abstract string WorkDir {
            get;
        }

        public abstract string ArtifactsDir {
            get;
        }

        /// <summary>
        /// Only records the artifacts key as required; the returned directory always comes from
        /// ArtifactsDir, which the subclass supplies whether or not the argument was given.
        /// </summary>
        public string ArtifactsPath(bool required = true) {
            if(required) {
                CheckRequiredArg("artifacts", "path to artifacts directory (log files, transprot files like Declarations.json, etc.)");
            }

            return ArtifactsDir;
        }

        /// <summary>
        /// Pattern shared by several folder accessors: an absent or empty value yields null with no
        /// directory check, otherwise the value is made absolute against WorkDir and the directory
        /// must exist. With required set, absence is recorded and null is still returned.
        /// </summary>
        public string JsScripts(bool required = true) {
            const string key = "js-scripts";
            var path = ReadArg(key, "the path to the 'js' folder containing target scripts", required);
            if(String.IsNullOrEmpty(path)) {
                return null;
            }

            var jsScriptsPath = PathHelper.GetFullPath(path, WorkDir);
            CheckDirExists(jsScriptsPath);
            return jsScriptsPath;
        }

        public string DocsPath(bool required = true) {
            const string key = "docs-root";
            var path = ReadArg(key, "the root of 'devextreme-documentation' repo", required);
            if(String.IsNullOrEmpty(path)) {
                return null;
            }

            var docsPath = PathHelper.GetFullPath(path, WorkDir);
            CheckDirExists(docsPath);
            return docsPath;
        }

        /// <summary>
        /// Unlike the folder accessors this never returns null: with no modules-meta value it falls
        /// back to modules-meta.json inside ArtifactsDir, and the file check runs on whichever path
        /// was chosen.
        /// </summary>
        public string ModulesDataPath(bool required = true) {
            const string key = "modules-meta";
            var path = ReadArg(key, "the path to 'modules-meta.json' file", required);
            var absPath = !String.IsNullOrEmpty(path) ? PathHelper.GetFullPath(path, WorkDir) : PathHelper.GetFullPath(_modulesMetaFileName, ArtifactsDir);
            CheckFileExists(absPath);
            return absPath;
        }

        public string ModulesGuidePath(bool required = true) {
            const string key = "modules-guide-path";
            var path = ReadArg(key, "the root of 'DevExtreme Modules Structure' article", required);
            if(String.IsNullOrEmpty(path)) {
                return null;
            }
           
            var modulesGuidePath = PathHelper.GetFullPath(path, WorkDir);
            CheckDirExists(modulesGuidePath);
            return modulesGuidePath;
        }

        private const string _declarationsFileName = "Declarations.json";
        /// <summary>
        /// An explicit declarations-path is resolved against ArtifactsDir, not WorkDir, so a
        /// relative value such as sub/Declarations.json points inside the artifacts directory.
        /// </summary>
        public string DeclarationsFilePath(bool required = true) {
            const string key = "declarations-path";
            var path = ReadArg(key, $"path to the { _declarationsFileName } file", required);
            var absPath = !String.IsNullOrEmpty(path) ? PathHelper.GetFullPath(path, ArtifactsDir) : PathHelper.GetFullPath(_declarationsFileName, ArtifactsDir);
            CheckFileExists(absPath);
            return absPath;
        }

        private const string _descriptionsFileName = "Descriptions.json";
        public string DescriptionsFilePath(bool required = true) {
            const string key = "descriptions-path";
            var path = ReadArg(key, $"path to the { _descriptionsFileName } file", required);
            var absPath = !String.IsNullOrEmpty(path) ? PathHelper.GetFullPath(path, ArtifactsDir) : PathHelper.GetFullPath(_descriptionsFileName, ArtifactsDir);
            CheckFileExists(absPath);
            return absPath;
        }

        private const string _modulesMetaFileName = "modules-meta.json";

        private const string _syntaxDataFileName = "syntax-data.json";

        /// <summary>
        /// Here the file check runs only when required, so an optional call can return a path to a
        /// file that does not exist.
        /// </summary>
        public string SyntaxDataFilePath(bool required = true) {
            const string key = "syntaxdata-path";
            var path = ReadArg(key, $"path to the { _syntaxDataFileName } file", required);
            var absPath = !String.IsNullOrEmpty(path) ? PathHelper.GetFullPath(path, WorkDir) : PathHelper.GetFullPath(_syntaxDataFileName, ArtifactsDir);
            if(required) {
                CheckFileExists(absPath);
            }
            return absPath;
        }

        /// <summary>
        /// The key itself is never recorded as required, but the fallback name calls Version() with
        /// required true, so a missing version argument is still reported; version 20_1 gives
        /// Enums_20_1.json in the application base directory.
        /// </summary>
        public string EnumsJsonPath() {
            const string key = "enum-json-path";
            var path = ReadArg(key, $"path to the Enums_XX_X.json file (where XX_X is a major version, e.g. 20_1)", false);
            var absPath = !String.IsNullOrEmpty(path) ? PathHelper.GetFullPath(path, WorkDir) : PathHelper.GetFullPath($"Enums_{ Version() }.json", AppContext.BaseDirectory);
            CheckFileExists(absPath);
            return absPath;
        }

        /// <summary>
        /// Absent or empty values fall back to the match-everything pattern "*".
        /// </summary>
        public string SearchPattern(bool required = true) {
            const string key = "search-pattern";
            var pattern = ReadArg(key, "search pattern", required);
            if(String.IsNullOrEmpty(pattern)) {
                return "*";
            }

            return pattern;
        }

        public string TargetPath(bool required = true) {
            const string key = "target-path";
            var path = ReadArg(key, "target file path", required);
            if(String.IsNullOrEmpty(path)) {
                return null;
            }

            var filePath = PathHelper.GetFullPath(path, WorkDir);
            CheckFileExists(filePath);
            return filePath;
        }

        /// <summary>
        /// Instead of an existence check, the output path is passed to FileHelper.EnsureFileDir,
        /// because the file itself is written later.
        /// </summary>
        public string OutputFilePath(bool required = true) {
            const string key = "output-path";
            var path = ReadArg(key, "output file path", required);
            if(String.IsNullOrEmpty(path)) {
                return null;
            }

            var filePath = PathHelper.GetFullPath(path, WorkDir);
            FileHelper.EnsureFileDir(filePath);
            return filePath;
        }

        public string ContentMapPath(bool required = true) {
            const string key = "content-map-path";
            var path = ReadArg(key, "the path to the folder that contains content maps", required);
            if(String.IsNullOrEmpty(path)) {
                return null;
            }
            
            var contentMapsPath = PathHelper.GetFullPath(path, WorkDir);
            CheckDirExists(contentMapsPath);
            return contentMapsPath;
        }

        public string Version(bool required = true) {
            const string key = "version";
            var version = ReadArg(key, "the version to be written in xml", required);
            if(String.IsNullOrEmpty(version)) {
                return null;
            }
            
            return version;
        }

        /// <summary>
        /// Only the exact, case-sensitive string true yields true; True, 1 or yes all yield false.
        /// </summary>
        public bool Validation(bool required = true) {
            const string key = "validation";
            var value = ReadArg(key, "specifies verification, not file replacement", required);
            if(String.IsNullOrEmpty(value)) {
                return false;
            }

            return value.Equals("true");
        }

        /// <summary>
        /// Never required; an empty value yields no filter, and any other value is compiled as a
        /// regular expression exactly as given.
        /// </summary>
        public Regex Exclude() {
            const string key = "exclude";
            var pattern = ReadArg(key);
            if(String.IsNullOrEmpty(pattern)) {
                return null;
            }

            return new Regex(pattern);
        }

        /// <summary>
        /// Builds on DocsPath, so the docs-root checks run first; the api-reference subfolder is
        /// then checked on its own.
        /// </summary>
        public string ApiReferenceDir(bool required = true) {
            var docsPath = DocsPath(required);
            if(String.IsNullOrEmpty(docsPath)) {
                return null;
            }

            var apiReferenceDir = System.IO.Path.Combine(docsPath, "api-reference");
            CheckDirExists(apiReferenceDir);
            return apiReferenceDir;
        }

        /// <summary>
        /// When output-path is absent, the default file name is placed in ArtifactsDir; with
        /// required true the absence is still recorded while the fallback is returned.
        /// </summary>
        public string OutputFile(string defaultFileName, bool required = true) {
            return OutputFilePath(required) ?? PathHelper.GetFullPath(defaultFileName, ArtifactsDir);
        }

        /// <summary>
        /// Fixed artifact locations, computed on each access and never checked for existence.
        /// </summary>
        public string TsDeclarationsFile {
            get { return PathHelper.GetFullPath("ts-members-meta.json", ArtifactsDir); }
        }

        public string ModulesMetaFile {
            get { return PathHelper.GetFullPath(_modulesMetaFileName, ArtifactsDir); }
        }

        public string DeclarationsFile {
            get { return PathHelper.GetFullPath(_declarationsFileName, ArtifactsDir); }
        }

        public string DescriptionsFile {
            get { return PathHelper.GetFullPath(_descriptionsFileName, ArtifactsDir); }
        }

        public string DeclarationsUmlFile {
            get { return PathHelper.GetFullPath($"devextreme-uml.wsd", ArtifactsDir); }
        }

        /// <summary>
        /// Records a missing required key before reading, so the returned value alone never shows
        /// whether the argument was required.
        /// </summary>
        public string ReadArg(string key, string descr, bool required) {
            if(required) {
                CheckRequiredArg(key, descr);
            }

            return ReadArg(key);
        }
    }
}
