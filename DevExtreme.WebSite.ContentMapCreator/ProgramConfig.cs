/*
 * Immutable run settings read from command-line arguments: the docs folder, the docs version and
 * the syntax-data file path.
 */
using System;

using DevExtreme.Infrastructure.Cli;

namespace DevExtreme.WebSite.ContentMapCreator {
	internal struct ProgramConfig {
        internal readonly string DocsPath;
        internal readonly string DocsVersion;
        internal readonly string SyntaxDataPath;

        private ProgramConfig(Args args) {
            DocsPath = args.DocsPath();
            DocsVersion = args.Version();
            SyntaxDataPath = args.SyntaxDataFilePath();
        }

        /// <summary>
        /// The constructor is private, so instances come only from the workspace through this
        /// factory.
        /// </summary>
        public static ProgramConfig Create(Workspace workspace) {
            return workspace.CreateConfig(args => new ProgramConfig(args));
        }
    }
}
