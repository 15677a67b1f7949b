/*
 * Parses --key=value console arguments into a case-insensitive map, then fixes the working and
 * artifacts directories. It hands configuration builders an Args reader backed by that map.
 * Through CreateConfig, the builder calls any accessors it needs, and each missing argument or
 * path is added to a list. Only afterwards are all errors logged and an exception thrown, so one
 * run reports every problem together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Infrastructure.Cli {
    public class Workspace {
        const string PREFIX = "--";

        /// <summary>
        /// Args implementation whose checks append messages to _errors instead of failing; each
        /// CreateConfig call creates its own instance.
        /// </summary>
        class ArgReader : Args {
            readonly Workspace _workspace;
            readonly List<string> _errors;

            public override string WorkDir {
                get { return _workspace.WorkDir; }
            }

            public override string ArtifactsDir {
                get { return _workspace.ArtifactsDir; }
            }

            public ArgReader(Workspace workspace) {
                _workspace = workspace;
                _errors = new List<string>();
            }

            /// <summary>
            /// Does nothing if no check failed; otherwise logs each collected error through
            /// Log.Error, then throws ApplicationException.
            /// </summary>
            public void Validate() {
                if(_errors.Count == 0) {
                    return;
                }

                foreach(var error in _errors) {
                    Log.Error(error);
                }

                throw new ApplicationException("Incorrect application arguments");
            }

            protected override string ReadArg(string key) {
                return _workspace.ReadArg(key);
            }

            protected override void CheckRequiredArg(string key, string descr) {
                if(!_workspace.ArgExists(key)) {
                    _errors.Add($"'{ key }' arg is missing ({ descr })");
                }
            }

            protected override void CheckDirExists(string path) {
                if(!System.IO.Directory.Exists(path)) {
                    _errors.Add($"'{ path }' dir not found");
                }
            }

            protected override void CheckFileExists(string path) {
                if(!System.IO.File.Exists(path)) {
                    _errors.Add($"'{ path }' file not found");
                }
            }
        }

        readonly Dictionary<string, string> _consoleArgs;
        public readonly string WorkDir;
        public readonly string ArtifactsDir;
        public const string ARTIFACTS_ARG = "artifacts";

        /// <summary>
        /// A null array leaves _consoleArgs null, so every read returns null and ArtifactsDir
        /// equals the current directory.
        /// </summary>
        public Workspace(string[] consoleArgs) {
            WorkDir = Environment.CurrentDirectory;

            if(consoleArgs == null) {
                ArtifactsDir = WorkDir;
                return;
            }

            // Items without the -- prefix are skipped, and each remainder is split on '=' and
            // keyed case-insensitively, with the first occurrence of a key winning. A bare --flag
            // maps to null, so ArgExists is true while ReadArg returns null, and --a=b=c keeps
            // only b.
            _consoleArgs = consoleArgs
                .Where(a => a.StartsWith(PREFIX))
                .Select(a => a.Substring(PREFIX.Length).Split('='))
                .GroupBy((a) => a[0], StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    g => g.Key,
                    g => g.First().Length <= 1 ? null : g.First()[1],
                    StringComparer.OrdinalIgnoreCase
                );

            // The artifacts directory is resolved against WorkDir and passed to
            // PathHelper.EnsureDir before any reader is created.
            var artifactsArg = ReadArg(ARTIFACTS_ARG);
            ArtifactsDir = string.IsNullOrEmpty(artifactsArg) ? WorkDir : PathHelper.GetFullPath(artifactsArg, WorkDir); 
                
            PathHelper.EnsureDir(ArtifactsDir);
        }       

        /// <summary>
        /// Validate runs after func returns, so the config object is fully built even when
        /// arguments are wrong, but it is returned only if no error was collected.
        /// </summary>
        public TConfig CreateConfig<TConfig>(Func<Args, TConfig> func) {
            var reader = new ArgReader(this);
            var config = func(reader);
            reader.Validate();
            return config;
        }

        string ReadArg(string key) {
            if(_consoleArgs == null || !_consoleArgs.ContainsKey(key)) {
                return null;
            }

            return _consoleArgs[key];
        }

        bool ArgExists(string key) {
            return _consoleArgs != null && _consoleArgs.ContainsKey(key);
        }
    }
}
