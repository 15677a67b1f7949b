/*
 * Entry point of the topics generator: it reads command-line settings through a workspace,
 * deserializes the declarations file, loads the Markdown topics from the API reference directory
 * and hands everything to a Processor. TopicLoaded is wired to the path provider before LoadTopics
 * runs, so each loaded topic's key and file get registered. ModuleDir must be set before the
 * service provider builds its ModuleChecker, because the factory reads that static field. Errors
 * are logged as fatal unless a debugger is attached, and the exit code comes from Log.Stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Declarations.Helpers;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Declarations.Serialization;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.Topics.Generator.TopicParsing;
using DevExtreme.Topics.Generator.PathResolution;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace DevExtreme.Topics.Generator {
    public class Program {
        /// <summary>
        /// Directory that holds the modules structure file. MainCore sets it, and the ModuleChecker
        /// factory in GetServiceCollection reads it, so it stays null unless MainCore has run
        /// first.
        /// </summary>
        public static string ModuleDir;

        const string TYPES_FILE = "types.json";
        const string MODULES_FILE_NAME = "DevExtreme Modules Structure.md";
        static int Main(string[] args) {
            var workspace = new Workspace(args);

            Log.Start("Topics Generation", workspace.ArtifactsDir);

            try {
                MainCore(ProgramConfig.Create(workspace));
            } catch(Exception ex) when(!Debugger.IsAttached) {
                Log.Fatal(ex);
            }

            return Log.Stop();
        }

        static void MainCore(ProgramConfig programConfig) {
            var docsPath = programConfig.DocsPath;

            var declarations = Serializer.Deserialize(File.ReadAllText(programConfig.DeclarationsPath));
            var hierarchicalMembers = declarations.Members;
            var types = declarations.Types;

            var topicProvider = new TopicProvider(new FileSystem(), programConfig.ApiReferenceDir);
            
            ModuleDir = GetModulesDir(docsPath, new FileSystem());
            var pathProvider = new PathProvider(programConfig.ApiReferenceDir);
            // Subscribed before LoadTopics so each topic with an id reports its key and file path
            // to the path provider as it is loaded.
            topicProvider.TopicLoaded += pathProvider.RegisterPath;
            topicProvider.LoadTopics();

            Process(hierarchicalMembers, types, docsPath, programConfig.ApiReferenceDir, topicProvider, pathProvider, programConfig.DescriptionsFile);
        }

        public static void Process(IReadOnlyList<HierarchicalMember> rootMembers, IReadOnlyDictionary<string, TypeMeta> tsTypes, 
            string docsPath, string apiReferenceDir, TopicProvider topicProvider, PathProvider pathProvider, string descriptionsPath) {

            var serviceCollection = GetServiceCollection();

            // The provider is disposed when Process returns, right after processor.Start, so
            // services it created are not usable after that.
            using var sp = serviceCollection.BuildServiceProvider();

            var io = sp.GetService<IFileSystem>();
            var processor = new Processor(rootMembers, 
                tsTypes, 
                sp, 
                topicProvider, 
                pathProvider,
                new UpdateMonitor(apiReferenceDir), 
                CreateTypeExporter(Path.Combine(docsPath, TYPES_FILE)), 
                io,
                descriptionsPath);
            processor.Start();
        }

        public static IServiceCollection GetServiceCollection() {
            return new ServiceCollection()
                    .AddSingleton<IFileSystem, FileSystem>()
                    .AddSingleton((p) => new ModuleChecker(ModuleDir, p.GetService<IFileSystem>()));
        }

        private static ITypeExporter CreateTypeExporter(string fileName) {
            // The renamings file is required: a missing file throws here, before the processor is
            // built.
            if(!File.Exists(fileName)) throw new FileNotFoundException();
            return new TypeExporter(
                JsonConvert.DeserializeObject<Dictionary<DataTypeName, string>>(File.ReadAllText(fileName))
            );
        }

        private static string GetModulesDir(string docsPath, IFileSystem io) {
            // Searches docsPath recursively for the modules structure file and takes the directory
            // of the first match; First throws if there is none.
            return Path.GetDirectoryName(io.Directory.GetFiles(docsPath, MODULES_FILE_NAME, SearchOption.AllDirectories).First());
        }
    }

    struct ProgramConfig {
		internal readonly string DocsPath;
		internal readonly string DescriptionsFile;
		internal readonly string ApiReferenceDir;
		internal readonly string DeclarationsPath;
		/// <summary>
		/// DocsPath and ApiReferenceDir are requested with required: true, while the declarations
		/// path is requested with required: false.
		/// </summary>
		ProgramConfig(Args args) {
			DocsPath = args.DocsPath(required: true);
			ApiReferenceDir = args.ApiReferenceDir(required: true);
			DescriptionsFile = args.DescriptionsFile;
            DeclarationsPath = args.DeclarationsFilePath(required: false);
		}

		public static ProgramConfig Create(Workspace workspace) {
			return workspace.CreateConfig(args => new ProgramConfig(args));
		}
	}
}
