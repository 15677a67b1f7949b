/*
 * Reads the injector's settings from parsed command-line arguments, built through
 * Workspace.CreateConfig.
 */
using System.Text.RegularExpressions;
using DevExtreme.Infrastructure.Cli;

namespace DevExtreme.Descriptions.Injector {
    struct ProgramConfig {
        internal readonly string DescriptionsPath;
        internal readonly string TargetFilePath;
        internal readonly string ScriptsPath;
        internal readonly string SearchPattern;
        internal readonly string OutputFilePath;
        internal readonly Regex Exclude;

        ProgramConfig(Args args) {
            DescriptionsPath = args.DescriptionsFilePath();
            // The target file is needed only in single-file mode, that is, without a scripts path.
            ScriptsPath = args.JsScripts(false);
            TargetFilePath = args.TargetPath(ScriptsPath == null);
            SearchPattern = args.SearchPattern(false);
            // Without an explicit output path, the target file is overwritten in place.
            OutputFilePath = args.OutputFilePath(false) ?? TargetFilePath;
            Exclude = args.Exclude();
        }

        public static ProgramConfig Create(Workspace workspace) =>
            workspace.CreateConfig(args => new ProgramConfig(args));
    }    
}
