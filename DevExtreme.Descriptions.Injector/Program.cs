/*
 * Command-line entry point that loads a JSON description table and rewrites one or many script
 * files with their stubs filled in. Main builds the configuration from the arguments, runs
 * MainCore inside a log session and returns Log.Stop's result as the exit code. MainCore parses
 * the table once and shares one DescriptionsInjector across all files. enumerateJsScripts chooses
 * between directory mode and single-file mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using Newtonsoft.Json;

namespace DevExtreme.Descriptions.Injector {
    public class Program {
        static int Main(string[] args) {
            var workspace = new Workspace(args);

            Log.Start("Descriptions Injection", workspace.ArtifactsDir);

            try {
                MainCore(ProgramConfig.Create(workspace));
            }
            catch(Exception ex) when (!Debugger.IsAttached) {
                Log.Fatal(ex);
            }

            return Log.Stop();
        }

        static void MainCore(ProgramConfig programConfig) {            
            // The JSON must be an object keyed by member name, each value mapping field keys such
            // as shortDescription or depNote to text.
            var descriptions = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(programConfig.DescriptionsPath));

            var injector = new DescriptionsInjector(descriptions);

            foreach (var (sourcePath, outputFilePath) in enumerateJsScripts(programConfig)) {
                injectScript(sourcePath, outputFilePath, injector);
            }           
        }

        static void injectScript(string sourcePath, string outputFilePath, DescriptionsInjector injector) {
            var content = File.ReadAllText(sourcePath);

            content = injector.ReplaceDescriptionStubs(content);

            File.WriteAllText(outputFilePath, content);
        }

        static IEnumerable<(string sourcePath, string outputFilePath)> enumerateJsScripts(ProgramConfig programConfig) {
            if (!string.IsNullOrEmpty(programConfig.ScriptsPath)) {
                // In directory mode, every file matching SearchPattern anywhere under ScriptsPath,
                // minus those matched by Exclude, is rewritten in place.
                return new FileSystem().Directory.EnumerateFiles(programConfig.ScriptsPath, programConfig.SearchPattern, SearchOption.AllDirectories, programConfig.Exclude)
                    .Select(file => (file, file)); // (sourcePath, outputFilePath)
            } else {
                return new[] { (sourcePath: programConfig.TargetFilePath, outputFilePath: programConfig.OutputFilePath) };
            }
        }
    }    
}
