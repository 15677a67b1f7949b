/*
 * Command-line entry point: reads the declarations file and the module meta file named in the
 * workspace arguments, patches and enriches the member tree, runs Generator and writes the JSON to
 * the output file. Patching widget refs and filling each widget's Reexports must both happen
 * before Generate, since WidgetBuilder reads Reexports while building. The process exit code comes
 * from Log.Stop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.Declarations;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Declarations.Serialization;
using DevExtreme.IntegrationDataGenerator.Patches;
using DevExtreme.IntegrationDataGenerator.Serialization;

namespace DevExtreme.IntegrationDataGenerator {
    class Program {
        static int Main(string[] args) {
            var workspace = new Workspace(args);
            Log.Start("IntegrationData Generation", workspace.ArtifactsDir);
            try {
                MainCore(ProgramConfig.Create(workspace));
            } catch(Exception ex) when(!Debugger.IsAttached) {
                Log.Fatal(ex);
            }
            return Log.Stop();
        }

        private static void MainCore(ProgramConfig programConfig) {
            var declarations = Serializer.Deserialize(File.ReadAllText(programConfig.DeclarationsPath));
            var modulesMeta = ModuleMetaSerializer.Deserialize(File.ReadAllText(programConfig.ModuleMetaFile));
            // Module meta key excluded from reexports, compared case-insensitively.
            string[] ignoredNames = { "Properties" };
            var memberCollection = new HierarchicalMemberCollection(declarations.Members);
            foreach(var rootMember in memberCollection.RootMembers.OfType<WidgetMember>()) {
                WidgetRefsPatch.ReplaceRefsInOptions(rootMember);
            }
            // Only widgets whose module name is present in the module meta get Reexports; the rest
            // keep whatever value they had, which WidgetBuilder treats as empty when null.
            foreach(var m in memberCollection.WrappableMembers.OfType<WidgetMember>()) {
                if(!string.IsNullOrEmpty(m.ModuleName) && modulesMeta.ContainsKey(m.ModuleName)) {
                    var moduleMeta = modulesMeta[m.ModuleName];
                    m.Reexports = moduleMeta.Keys.Where(name => !ignoredNames.Any(i => i.EqualsIgnoreCase(name))).ToArray();
                }
            }

            var generator = new Generator();
            var meta = new Model.Meta { ScriptsRevision = declarations.ScriptsRevision, ToolsVersion = declarations.ToolsVersion };
            // declarations.GetType is passed as the lookup that maps an options type ID to its
            // TypeMeta.
            string result = generator.Generate(memberCollection, meta, declarations.GetType);
            File.WriteAllText(programConfig.OutputFilePath, result);
            Log.Info($"Result saved to: {programConfig.OutputFilePath}");
        }
    }


    /// <summary>
    /// Resolved paths for one run, read from the parsed workspace arguments.
    /// </summary>
    readonly struct ProgramConfig {
        internal readonly string DeclarationsPath;
        internal readonly string OutputFilePath;
        internal readonly string ModuleMetaFile;

        private ProgramConfig(Args args) {
            DeclarationsPath = args.DeclarationsFilePath();
            // "integration-data.json" is passed to OutputFile as the file name to use for the
            // output path.
            OutputFilePath = args.OutputFile("integration-data.json");
            ModuleMetaFile = args.ModulesMetaFile;
        }

        public static ProgramConfig Create(Workspace workspace) {
            return workspace.CreateConfig(args => new ProgramConfig(args));
        }
    }
}
