/*
 * Entry point that loads module data from the docs guide folder and from the modules metadata
 * file, then validates one against the other. Both paths come from workspace arguments through
 * ProgramConfig. A failed validation surfaces as an exception, which Main logs as fatal.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Topics.ModulesGuideValidator.ModuleDataProviders;

namespace DevExtreme.Topics.ModulesGuideValidator {
    struct ProgramConfig {
        static public ProgramConfig Create(Workspace workspace)
            => workspace.CreateConfig(args => new ProgramConfig(args));
        readonly internal string ModulesGuidePath, ModulesMetaFile;

        ProgramConfig(Args args) {
            ModulesGuidePath = args.ModulesGuidePath(true);
            ModulesMetaFile = args.ModulesDataPath(true);
        }
    }

    class Program {
        static int Main(string[] args) {
            var workspace = new Workspace(args);
            Log.Start("Modules Guide Validation", workspace.ArtifactsDir);
            try {
                MainCore(ProgramConfig.Create(workspace));
            } catch (Exception e) when (!Debugger.IsAttached) {
                Log.Fatal(e, null);
            }
            // The process exit code is the value that Log.Stop returns.
            return Log.Stop();
        }

        static void MainCore(ProgramConfig programConfig) {
            var fileSystem = new FileSystem();
            var docModuleProvider = new DocModuleProvider(programConfig.ModulesGuidePath, fileSystem);
            var modulesInDocs = docModuleProvider.GetModulesData();
            var metaModuleProvider = new MetaModuleProvider(programConfig.ModulesMetaFile, fileSystem);
            var modulesInCode = metaModuleProvider.GetModulesData();
            var validator = new ModulesValidator(modulesInDocs, modulesInCode);
            validator.Validate();
        }
    }
}
