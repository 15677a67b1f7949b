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
            TargetFilePath = args.TargetPath();
            ScriptsPath = args.JsScripts();
            SearchPattern = args.SearchPattern();
            // Without an explicit output path the target file is overwritten in place.
            OutputFilePath = args.OutputFilePath() ?? TargetFilePath;
            Exclude = args.Exclude();
        }

        public static ProgramConfig Create(Workspace workspace) =>
            workspace.CreateConfig(args => new ProgramConfig(args));
    }    
}
