/*
 * Command-line entry point that reads the declarations JSON, builds the member hierarchy, runs
 * Generator and writes the result as indented JSON to the configured output path. Errors are
 * logged as fatal, and the exit code comes from Log.Stop.
 */
using System;
using System.IO.Abstractions;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Declarations.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DevExtreme.WebSite.SyntaxDataGenerator {
    class Program {
        static int Main(string[] args) {
            var cliWorkspace = new Workspace(args);

            Log.Start("Generate syntax-data.json", cliWorkspace.ArtifactsDir);
            try {
                MainCore(ProgramConfig.Create(cliWorkspace));
            }
            catch(Exception ex) when (!System.Diagnostics.Debugger.IsAttached) {
                Log.Fatal(ex);
            }
            return Log.Stop();
        }

        static void MainCore(ProgramConfig programConfig) {
            var fileSystem = new FileSystem();
            var inputJson = fileSystem.File.ReadAllText(programConfig.DeclarationsPath);
            var members = Serializer.DeserializeMembers(inputJson);

            var memberCollection = new HierarchicalMemberCollection(members);
            var data = new Generator(memberCollection).Generate();

            var result = JsonConvert.SerializeObject(
                data,
                new JsonSerializerSettings {
                    Formatting = Formatting.Indented,
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    NullValueHandling = NullValueHandling.Ignore,
                    DefaultValueHandling = DefaultValueHandling.Ignore
                }
            );

            fileSystem.File.WriteAllText(programConfig.OutputPath, result);
        }
    }
}
