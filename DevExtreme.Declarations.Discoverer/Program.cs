/*
 * Command-line entry point that discovers JS declaration metadata and writes it to a declarations
 * file. Main reads the settings through the workspace and hands them to Process. Process builds a
 * dependency-injection container and runs Discover, which loads, patches, sorts and validates raw
 * members. It then serializes the members and types together with the scripts' Git revision and
 * optionally writes a PlantUML diagram of the widgets. Each Process call builds its own container
 * and disposes it on return; the TS declarations file, when present, is read once while services
 * are registered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Declarations.Discoverer.Normalization;
using DevExtreme.Declarations.Discoverer.Parsing;
using DevExtreme.Declarations.Discoverer.RawParsing;
using DevExtreme.Declarations.Discoverer.Serialization;
using DevExtreme.Declarations.Discoverer.Validation;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Declarations.Serialization;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Newtonsoft.Json;

namespace DevExtreme.Declarations.Discoverer {
    public class Program {
        private static int Main(string[] args) {
            var ws = new Workspace(args);
            Log.Start("JS Declarations Discovering", ws.ArtifactsDir);
            try {
                MainCore(ProgramConfig.Create(ws));
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception e) when (!Debugger.IsAttached) {
                Log.Fatal(e);
            }
#pragma warning restore CA1031 // Do not catch general exception types
            return Log.Stop();
        }

        private static void MainCore(ProgramConfig programConfig) {
            Process(programConfig.ToolsVersion, programConfig.ScriptsPath, programConfig.DeclarationsFile, programConfig.TsDeclarationsFile, programConfig.UmlFile, programConfig.Exclude);
        }

        public static void Process(string toolsVersion, string scriptsPath, string declarationsFile, string tsDeclarationsFile, [AllowNull] string umlFile = null, Regex exclude = null) {
            // The using declaration disposes the provider, along with the singletons it created,
            // when Process returns.
            using var services = GetServiceCollection(scriptsPath, tsDeclarationsFile, exclude).BuildServiceProvider();
            var (members, types) = Discover(services);
            if (members == null) {
                throw new Exception("Unable to build members collection");
            }

            // The declarations file is written even when Discover only logged validation errors.
            SaveMembers(members, types, declarationsFile, GitHelper.GetRevision(scriptsPath), toolsVersion);
            if (!string.IsNullOrEmpty(umlFile)) {
                Log.Info("Generating UML-file..");
                LogUml(members, umlFile);
            }
        }

        public static (HierarchicalMemberCollection members, IReadOnlyDictionary<string, TypeMeta> types) Discover(ServiceProvider services) {
            var membersLoader = services.GetService<MembersLoader>();
            var eventNormalizer = new EventNormalizer();
            var rawMetaProvider = services.GetService<IRawMetaProvider>();

            // Every member the loader adds passes through this one normalizer instance, which
            // unifies its event types.
            membersLoader.OnMemberAdded += (member, regName) => eventNormalizer.UnifyEventsType(member);
            membersLoader.ProtectedFromOverwriting = new[] { "Utils" };

            var declarationsMeta = rawMetaProvider.GetRawMetaData();
            // Each raw member goes through the options-owner converter built from the full member
            // list; the results are then sorted by docid ignoring case. Members without a docid
            // sort as if their docid were "zzz", and because OrderBy is stable they keep their
            // original relative order. ToArray materializes the sequence, so conversion and
            // sorting run only once.
            var rawMetaData = declarationsMeta
                .Members
                .Select(Patches.BuildOptionsOwnersConverter(declarationsMeta.Members))
                .OrderBy(e => e.Tags.ContainsKey("docid") ? e.Tags["docid"] : "zzz", StringComparer.OrdinalIgnoreCase)
                .ToArray();
            // The collection is built from the loader's root members alone.
            var memberCollection = new HierarchicalMemberCollection(membersLoader.Load(rawMetaData, declarationsMeta.Types).RootMembers);
            try {
                // Known IDs are the DocID values of all loaded members plus the declared type
                // keys; the first failing check throws.
                new Validator(
                    new HashSet<string>(memberCollection.AllMembers.Select(m => m.DocID.Value)),
                    new HashSet<string>(declarationsMeta.Types.Keys),
                    services.GetService<SourceProvider>()
                ).Validate(memberCollection.AllMembers);
            }
            catch (ValidationException e) when (!Debugger.IsAttached) {
                Log.Error(e.Message);
            }
            return (memberCollection, declarationsMeta.Types);
        }

        /// <summary>
        /// Root members that are not widgets are skipped. For each widget, the children of its
        /// options member become properties or methods, and each base member's dotted full name
        /// becomes a parent arrow.
        /// </summary>
        public static void LogUml(HierarchicalMemberCollection memberCollection, string filePath) {
            var plantUmlBuilder = new PlantUmlBuilder();
            foreach (var rootMember in memberCollection.RootMembers) {
                if (rootMember is WidgetMember widget) {
                    var props = new List<(string internalName, string typesString)>();
                    var methods = new List<(string internalName, string typesString)>();
                    foreach (var child in widget.OptionsMember.NestedMembers) {
                        var types = child.Types?.Select(t => t.Stringify());
                        // Types are joined with "|", e.g. types A and B print as "A|B"; a child
                        // with null or empty types prints "NO_TYPE".
                        var memberDescription = (child.InternalName, types.NoneOrNull() ? "NO_TYPE" : string.Join("|", types));
                        // Only children typed as methods go to the method list; every other member
                        // type is drawn as a property.
                        if (child.MemberType == MemberType.Method) {
                            methods.Add(memberDescription);
                        }
                        else {
                            props.Add(memberDescription);
                        }
                    }
                    plantUmlBuilder.AddClass(rootMember.InternalName, rootMember.BaseMembers.Select(m => m.GetFullName(".")), props, methods);
                }
            }
            // Any existing file at the path is overwritten.
            File.WriteAllText(filePath, plantUmlBuilder.ToString());
        }

        /// <summary>
        /// Serializes the root members and the type table with the revision and tool version,
        /// logging the total member count on success. Any failure is logged as fatal and rethrown
        /// to the caller.
        /// </summary>
        private static void SaveMembers(HierarchicalMemberCollection membersCollection, IReadOnlyDictionary<string, TypeMeta> types, string outputFile, string scriptsRevision, string toolsVersion) {
            Log.Debug($"Saving {outputFile}");

            try {
                File.WriteAllText(outputFile, Serializer.SerializeMembers(membersCollection.RootMembers, types, scriptsRevision, toolsVersion));
                Log.Debug($"Members discovered in JS: {membersCollection.AllMembers.Count}");
                Log.Info($"Result saved to {outputFile}");
            }
            catch (Exception e) {
                Log.Fatal(e, "Error while saving '" + outputFile + "'");
                throw;
            }
        }

        /// <summary>
        /// The TS declarations file is read as soon as this method runs, not when a service is
        /// resolved. If the file does not exist, tsMeta stays null and is passed to RawMetaProvider
        /// as null.
        /// </summary>
        public static IServiceCollection GetServiceCollection(string scriptsPath, string tsDeclarationsFile, Regex exclude) {
            DeclarationsMeta tsMeta = null;
            if (File.Exists(tsDeclarationsFile)) {
                tsMeta = JsonConvert.DeserializeObject<DeclarationsMeta>(
                    File.ReadAllText(tsDeclarationsFile),
                    new RawMetaConverter()
                );
                Log.Debug($"Descriptors loaded from TS: {tsMeta.Members.Count()}");
                Log.Debug($"Types loaded from TS: {tsMeta.Types.Count}");
            }
            // Every registration is a singleton, so each provider hands out one shared instance
            // per service. RawMetaProvider and SourceProvider come from factories that capture
            // scriptsPath, tsMeta and exclude.
            return new ServiceCollection()
                .AddSingleton<IFileSystem, FileSystem>()
                .AddSingleton<IMemberMerger, MemberMerger>()
                .AddSingleton<IRawMetaProvider>(sp => new RawMetaProvider(scriptsPath, sp.GetService<IFileSystem>(), tsMeta, exclude))
                .AddSingleton<MembersFileParser>()
                .AddSingleton<MembersLoader>()
                .AddSingleton<SourceProvider>(sp => new SourceProvider(scriptsPath));
        }
    }

    /// <summary>
    /// Immutable settings read once from the command-line arguments through Workspace.CreateConfig
    /// and passed field by field to Process.
    /// </summary>
    internal struct ProgramConfig {
        internal readonly string ScriptsPath;
        /// <summary>
        /// When this is null or empty, Process skips UML generation.
        /// </summary>
        [AllowNull] internal readonly string UmlFile;
        internal readonly string DeclarationsFile;
        internal readonly string TsDeclarationsFile;
        internal readonly Regex Exclude;
        internal readonly string ToolsVersion;

        private ProgramConfig(Args args) {
            ScriptsPath = args.JsScripts(true);
            DeclarationsFile = args.DeclarationsFile;
            UmlFile = args.DeclarationsUmlFile;
            TsDeclarationsFile = args.TsDeclarationsFile;
            Exclude = args.Exclude();
            ToolsVersion = args.ToolsVersion();
        }

        public static ProgramConfig Create(Workspace workspace) => workspace.CreateConfig(args => new ProgramConfig(args));
    }
}
