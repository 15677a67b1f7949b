/*
 * Reads the declarations input path and the output path from the parsed arguments, with
 * "syntax-data.json" passed to OutputFile. The private constructor means instances are only built
 * through Create and the workspace.
 */
using DevExtreme.Infrastructure.Cli;

namespace DevExtreme.WebSite.SyntaxDataGenerator {
    readonly struct ProgramConfig {
        internal readonly string DeclarationsPath;
        internal readonly string OutputPath;

        private ProgramConfig(Args args) {
            DeclarationsPath = args.DeclarationsFilePath();
            OutputPath = args.OutputFile("syntax-data.json");
        }

        public static ProgramConfig Create(Workspace workspace) => workspace.CreateConfig(args => new ProgramConfig(args));
    }
}
