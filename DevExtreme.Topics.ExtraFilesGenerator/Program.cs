/*
 * Entry point that runs the React topic generator and then the deprecated API list generator over
 * one API reference directory, with logging started before and stopped after.
 */
using System;
using System.Diagnostics;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Topics.ExtraFilesGenerator {

    class Program {

        static int Main(string[] args) {
            var workspace = new Workspace(args);

            Log.Start("AdditionalFiles Generator", workspace.ArtifactsDir);
            try {
                MainCore(ProgramConfig.Create(workspace));
            }
            catch(Exception e) when(!Debugger.IsAttached) {
                Log.Fatal(e);
            }
            return Log.Stop();
        }

        static void MainCore(ProgramConfig programConfig) {
            // React topics are written first, so the later content map scan of the same directory
            // already includes them.
            var reactTopicCreator = new ReactTopicGenerator(programConfig.ApiReferenceDir);
            reactTopicCreator.Generate();

            var deprecatedCreator = new DeprecatedApiTopicGenerator(programConfig.ApiReferenceDir, programConfig.Version);
            deprecatedCreator.Generate();
        }
    }

    struct ProgramConfig {

        internal readonly string Version;
        internal readonly string ApiReferenceDir;

        ProgramConfig(Args args) {
            Version = args.Version();
            ApiReferenceDir = args.ApiReferenceDir();
        }

        public static ProgramConfig Create(Workspace workspace) {
            return workspace.CreateConfig(args => new ProgramConfig(args));
        }
    }
}
