/*
 * Holds the declarations, enums and output paths, read once from the command-line arguments
 * through the workspace. The output path falls back to "StrongMetaData.json".
 */
using DevExtreme.Infrastructure.Cli;

namespace DevExtreme.StrongMetaDataGenerator {
    struct ProgramConfig {
        internal readonly string DeclarationsPath;
        internal readonly string EnumsJsonPath;
        internal readonly string OutputFilePath;

        ProgramConfig(Args args) {
            DeclarationsPath = args.DeclarationsFilePath(false);
            EnumsJsonPath = args.EnumsJsonPath();
            OutputFilePath = args.OutputFile("StrongMetaData.json", false);
        }

        public static ProgramConfig Create(Workspace workspace) => workspace.CreateConfig(args => new ProgramConfig(args));
    }
}
