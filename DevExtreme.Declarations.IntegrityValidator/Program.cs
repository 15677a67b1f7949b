/*
 * Entry point that discovers declaration members from the scripts and TypeScript declarations
 * named in the arguments, then runs all integrity rules over them. Main builds a Workspace from
 * the arguments, starts the log in its artifacts directory, runs MainCore and returns the value of
 * Log.Stop. MainCore builds the discoverer's service provider from the config, takes the members
 * collection from Discover and hands every member, plus a SourceProvider over the scripts path, to
 * Validator.
 */
using System;
using System.Diagnostics;
using DevExtreme.Declarations.Discoverer;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using Microsoft.Extensions.DependencyInjection;

namespace DevExtreme.Declarations.IntegrityValidator {
    class Program {
        static int Main(string[] args) {
            var workspace = new Workspace(args);

            Log.Start("Integrity Validation", workspace.ArtifactsDir);
            
            try {
                MainCore(ProgramConfig.Create(workspace));
            } catch(Exception err) when (!Debugger.IsAttached) {
                // The filter is false under a debugger, so there the exception stays unhandled and
                // the debugger breaks on it instead of it being logged.
                Log.Fatal(err);
            }

            return Log.Stop();
        }
        
        private static void MainCore(ProgramConfig programConfig) {
            var members = Discoverer.Program.Discover(
                Discoverer.Program.GetServiceCollection(programConfig.ScriptsPath, programConfig.TsDeclarationsFile, programConfig.Exclude)
                    .BuildServiceProvider()).members;
            // Throwing here sends a failed discovery to the fatal log in Main.
            if(members is null) {
                throw new Exception("Unable to build members collection");
            }
            
            new Validator().Validate(members.AllMembers, new SourceProvider(programConfig.ScriptsPath));
        }
    }

    internal struct ProgramConfig {
        internal readonly string ScriptsPath;
        internal readonly string TsDeclarationsFile;
        internal readonly System.Text.RegularExpressions.Regex Exclude;

        /// <summary>
        /// Reached only through Create, which lets the workspace turn the command line into Args.
        /// </summary>
        private ProgramConfig(Args args) {
            (ScriptsPath, TsDeclarationsFile, Exclude) = (args.JsScripts(true), args.TsDeclarationsFile, args.Exclude());
        }
        
        public static ProgramConfig Create(Workspace workspace) {
            return workspace.CreateConfig(args => new ProgramConfig(args));
        }
    }
}
