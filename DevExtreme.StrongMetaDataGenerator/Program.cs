/*
 * Reads the enum configuration and a declarations file, builds a model of every wrappable widget
 * and the extra objects they reference, and writes it as indented JSON. The enum registry and
 * overridden types are set up before declarations are loaded, and declarations are denormalized
 * and normalized before any export reads them. The importer's reference events feed the
 * extra-objects provider and the enum registry. The provider's queue is then drained, so objects
 * registered during widget export are built as auxiliary models too.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Declarations.Serialization;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.SmdCommon;
using DevExtreme.SmdCommon.Normalization;
using DevExtreme.StrongMetaDataGenerator.Enums;
using DevExtreme.StrongMetaDataGenerator.Model;
using Newtonsoft.Json;
using DevExtremeDeclarations = DevExtreme.Declarations;

namespace DevExtreme.StrongMetaDataGenerator {
    class Program {
        /// <summary>
        /// Log.Stop() supplies the exit code. The exception filter lets errors propagate while a
        /// debugger is attached, so they break there instead of being logged as fatal.
        /// </summary>
        static int Main(string[] args) {
            var workspace = new Workspace(args);

            Log.Start("StrongMetaData Generation", workspace.ArtifactsDir);
            try {
                MainCore(ProgramConfig.Create(workspace));
            } catch (Exception e) when (!Debugger.IsAttached) {
                Log.Fatal(e);
            }

            return Log.Stop();
        }

        private static void MainCore(ProgramConfig programConfig) {
            var enums = InitEnums(programConfig.EnumsJsonPath);

            // Runs before any declaration is imported.
            ObjectRegistry.RegisterOverriddenTypes();

            var declarations = new HierarchicalMemberCollection(
                Serializer.DeserializeMembers(
                    File.ReadAllText(programConfig.DeclarationsPath)));

            TemplateItemsPropagator.DenormalizeCollectionItems(declarations);

            PreprocessHelper.NormalizeFormat(declarations.AllMembers);

            // Seeds the queue with the known extra objects plus PivotGridDataSource. The queue is
            // only drained after every widget has been exported.
            var refObjectProvider = new ExtraObjectsProvider(
                declarations,
                ExtraObjectsProvider.KnownExtraObjects.Concat(new[] { "PivotGridDataSource" }));

            var typeImporter = new TypeImporter(enums);
            // Both handlers must be attached before the first ExportOptions call below. Otherwise
            // members and enums referenced while exporting widget options would never reach the
            // provider or the registry.
            typeImporter.OnMemberReferenced += refObjectProvider.Register;
            typeImporter.OnEnumReferenced += enums.AddDeclaredEnum;

            var widgetExporter = new WidgetExporter(typeImporter);
            // Keyed by member name, so two wrappable members with the same name make ToDictionary
            // throw. Each widget's options come from GetAllProps(true).
            var widgets = declarations.WrappableMembers.ToDictionary(
                m => m.Name,
                m => new Container {
                    DocID = m.GetFullName(),
                    IsTranscludedContent = m.Flags.HasFlag(Flags.HasTranscludedContent),
                    IsExtensionComponent = m.Flags.HasFlag(Flags.IsExtensionComponent),
                    IsEditor = m.Flags.HasFlag(Flags.IsEditor),
                    Options = widgetExporter.ExportOptions(m.GetAllProps(true), m.GetFullName()),
                    ReplacementID = m.DocAttributes.ReplacementID
                });

            var auxModels = new List<(string, Container)>();
            // The loop stops only when AllProcessed is true, so anything registered while earlier
            // items are built or exported is handled in a later pass.
            while(!refObjectProvider.AllProcessed) {
                var mem = refObjectProvider.Pop();
                var resultedTypes = typeImporter.Build(
                    mem.Name,
                    mem.GetFullName(),
                    mem.ActualTypes,
                    WidgetExporter.GetSortedOptionValues(mem.AcceptableValues),
                    mem.GetAllProps(true).Any()
                );

                var name = ExtraObjectsProvider.GetComplexTypeName(mem);
                auxModels.Add((name, new Container {
                    DocID = mem.GetFullName(),
                    IsCollection = resultedTypes.IsCollection || typeImporter.IsKnownCollectionType(name),
                    Options = widgetExporter.ExportOptions(mem.GetAllProps(true), mem.GetFullName()),
                    ReplacementID = mem.DocAttributes.ReplacementID
                }));
            }

            // Extra objects are sorted case-insensitively by name before keying. Two members that
            // map to the same complex type name would make ToDictionary throw.
            var report = new {
                Widgets = widgets,
                ExtraObjects = auxModels
                    .OrderBy(e => e.Item1, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(e => e.Item1, e => e.Item2),
                Enums = enums.GetKnownEnums()
            };

            // DefaultValueHandling.Ignore omits default values from the output; for example, a
            // container with IsEditor false carries no IsEditor entry at all.
            var json = JsonConvert.SerializeObject(
                report,
                Formatting.Indented,
                new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore}
            );

            File.WriteAllText(programConfig.OutputFilePath, json);

            Log.Info($"Result saved to {programConfig.OutputFilePath}");
            Log.Info($"Metadata saved to {programConfig.OutputFilePath}");
        }

        /// <summary>
        /// Builds the renamer from the item renamings and adds each rule under its config key.
        /// BuildInvertedOptionPaths is called only after every rule has been added.
        /// </summary>
        private static EnumsRegistry InitEnums(string enumsJsonPath) {
            var config = EnumsConfig.Load(enumsJsonPath);

            var enums = new EnumsRegistry(new Renamer(config.ItemsRenamings));

            foreach(var rule in config.Enums) {
                enums.AddRule(rule.Key, rule.Value);
            }

            enums.BuildInvertedOptionPaths();
            return enums;
        }

        public static ICollection<string> UsedEnumOptions = new HashSet<string>();
    }
}
