/*
 * Collects module names, compares them with the entries under the modules directory and creates an
 * empty .md file for each missing module. It then lists every empty file there in the readme. An
 * empty directory setting turns both the check and the listing off.
 */
using DevExtreme.Infrastructure.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;

namespace DevExtreme.Topics.Generator {
    public class ModuleChecker {

        private readonly string _modulesGuide;
        private HashSet<string> Modules = new HashSet<string>();
        private readonly IFileSystem _io;

        public ModuleChecker(string modulesDir, IFileSystem io) {
            _io = io;
            _modulesGuide = modulesDir;
        }

        public void AddModule(string module) {
            Modules.Add(module);
        }

        /// <summary>
        /// Both files and directories count as existing modules, after normalising their paths with
        /// GetModuleFromFileName.
        /// </summary>
        public IEnumerable<string> ModulesExists() {
            List<string> missingModules = new List<string>();
            HashSet<string> filesIsModule = new HashSet<string>();
            if(string.IsNullOrEmpty(_modulesGuide)) {
                return missingModules;
            }
            foreach(var fileOrDir in _io.Directory.EnumerateFileSystemEntries(_modulesGuide, "*", SearchOption.AllDirectories)) {

                filesIsModule.Add(GetModuleFromFileName(fileOrDir));
            }
            foreach(var module in Modules) {
                if(!filesIsModule.Contains(module)) {
                    missingModules.Add(module);
                }
            }
            return missingModules;
        }

        /// <summary>
        /// Expects a path under the modules directory and strips that prefix and a trailing ".md".
        /// If the last two segments are equal, it keeps one. For example,
        /// "&lt;dir&gt;/ui/button/button.md" and "&lt;dir&gt;/ui/button.md" both give "ui/button".
        /// </summary>
        public string GetModuleFromFileName(string fileName) {
            fileName = fileName.Substring(_modulesGuide.Length).Trim(Path.DirectorySeparatorChar);
            if(fileName.EndsWith(".md"))
                fileName = fileName.Substring(0, fileName.Length - 3);

            var components = fileName.Split(Path.DirectorySeparatorChar);
            var lastIndex = components.Length;
            if(lastIndex > 1 && components[lastIndex - 2] == components[lastIndex - 1]) {
                components = components.Take(lastIndex - 1).ToArray();
            }
            return string.Join("/", components);
        }

        /// <summary>
        /// Missing modules are found before any are created, so the listing that follows also
        /// reports each file created here, since each is empty.
        /// </summary>
        public void GenerateModules() {
            IEnumerable<string> modules = ModulesExists();

            CreateEmptyModules(modules);
            CheckEmptyModule();
        }

        private void CreateEmptyModules(IEnumerable<string> modules) {
            foreach(var module in modules) {
                var modPath = GetModuleFullPath(module);
                _io.Directory.CreateDirectory(Path.GetDirectoryName(modPath));
                _io.File.WriteAllText(modPath, "");
            }
        }

        /// <summary>
        /// The reverse of GetModuleFromFileName for the flat form: "ui/button" becomes
        /// "&lt;dir&gt;/ui/button.md".
        /// </summary>
        private string GetModuleFullPath(string module) {
            var dir = Path.GetDirectoryName(module);
            var file = Path.GetFileName(module) + ".md";
            return Path.Combine(_modulesGuide, dir, file);
        }

        private void CheckEmptyModule() {
            Log.Info("Check empty modules...");
            if(string.IsNullOrEmpty(_modulesGuide)) {
                return;
            }
            var files = _io.Directory.GetFiles(_modulesGuide, "*", SearchOption.AllDirectories);
            Log.Readme("## Empty modules");
            foreach(var file in files) {
                // A zero-length file counts as an empty module.
                if(_io.FileInfo.New(file).Length == 0) {
                    Log.Readme("- " + GetModuleFromFileName(file));
                }
            }
        }
    }
}
