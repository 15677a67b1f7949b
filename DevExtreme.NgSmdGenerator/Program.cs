/*
 * Reads a declarations file and builds a tree of members from it. Each wrappable member, and each
 * extra object found while its options are typed, becomes a JSON description of nested options
 * that is written to the output file. MainCore first runs normalization passes over the member
 * tree, then converts widget options. Meanwhile the TypeHelper event queues complex types into the
 * ExtraObjectsProvider, whose queue is drained afterwards and can grow while it drains.
 * ToSerializable recurses through properties, using BuildStrongType to classify types and
 * ProcessPrimitiveTypes to name them and collect imports. Finally the widget option tree is walked
 * to log options without a usable type.
 */
using DevExtreme.Declarations;
using DevExtreme.Declarations.Helpers;
using DevExtreme.Declarations.Serialization;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Cli;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.NgSmdGenerator.Model;
using DevExtreme.NgSmdGenerator.Patches;
using DevExtreme.SmdCommon;
using DevExtreme.SmdCommon.Normalization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Option = DevExtreme.NgSmdGenerator.Model.Option;

namespace DevExtreme.NgSmdGenerator {
     internal class Program {
          /// <summary>
          /// Logging starts before the config is created, so argument errors are logged too.
          /// Exceptions are caught only when no debugger is attached, so under a debugger they
          /// surface where they were thrown. Log.Stop's result becomes the process exit code.
          /// </summary>
          private static int Main(String[] args) {
               var workspace = new Workspace(args);
               Log.Start("AngularMetaData Generation", workspace.ArtifactsDir);
               try {
                    MainCore(ProgramConfig.Create(workspace));
               } catch(Exception exception) when(!Debugger.IsAttached) {
                    Log.Fatal(exception);
               }
               return Log.Stop();
          }

          private static void MainCore(ProgramConfig programConfig) {
               // Runs before deserialization, so whatever it registers is in place when the
               // declarations are read.
               ObjectRegistry.RegisterOverriddenTypes();
               var declarations = Serializer.Deserialize(File.ReadAllText(programConfig.DeclarationsPath));
               var members = new HierarchicalMemberCollection(declarations.Members);
               // Both adjustments happen before any option is converted, so widgets and extra
               // objects alike see the adjusted members.
               TemplateItemsPropagator.DenormalizeCollectionItems(members);
               PreprocessHelper.NormalizeFormat(members.AllMembers);
               var extraObjects = new ExtraObjectsProvider(members, ExtraObjectsProvider.KnownExtraObjects);
               var typeHelper = new TypeHelper();
               // Must be subscribed before any type is built: each complex type parsed while
               // options are converted is queued as an extra object, and types parsed before
               // subscribing would be missed.
               typeHelper.OnComplexTypeParsed += extraObjects.Register;
               var typesBuilder = new StrongType.Builder(typeHelper);
               // Keyed by member name, so two wrappable members with the same name make
               // ToDictionary throw.
               var widgets = members.WrappableMembers.ToDictionary(m => m.Name, m => {
                    String[] optionsTypeParams = null;
                    // Type parameters are looked up only for widget members with a non-empty
                    // OptionsTypeID; otherwise OptionsTypeParams stays null and is left out of the
                    // JSON.
                    if(m is WidgetMember widget && !String.IsNullOrEmpty(widget.OptionsTypeID)) {
                         optionsTypeParams = declarations.GetType(widget.OptionsTypeID).GetTypeParamsForIntegration()?.ToArray();
                    }
                    return new OptionsOwner(m) {
                         DocID = m.GetFullName("."),
                         isDepricated = m.IsDeprecated,
                         IsTranscludedContent = m.Flags.HasFlag(Flags.HasTranscludedContent),
                         IsExtensionComponent = m.Flags.HasFlag(Flags.IsExtensionComponent),
                         OptionsTypeParams = optionsTypeParams,
                         Module = m.ModuleName,
                         IsEditor = m.Flags.HasFlag(Flags.IsEditor),
                         Options = ToSerializable(m, typesBuilder)
                    };
               });

               var extraObjectsToProcess = new List<(HierarchicalMember Raw, OptionsOwner Formatted)>();
               // Each Pop hands over one queued object. Converting its options can parse more
               // complex types, which the event registers and later iterations then handle.
               while(!extraObjects.AllProcessed) {
                    var extraObject = extraObjects.Pop();
                    // The strong type is built for the object itself, and IsCollection below is
                    // set when that type is a collection or the name is listed in
                    // Rules.CollectionExtraObjects.
                    StrongType t = BuildStrongType(typesBuilder, extraObject, extraObject.GetFullName("."));
                    extraObjectsToProcess.Add((extraObject, new OptionsOwner(extraObject) {
                         DocID = extraObject.GetFullName("."),
                         isDepricated = extraObject.IsDeprecated,
                         IsCollection = Rules.CollectionExtraObjects.Contains(extraObject.InternalName) || t.IsCollection,
                         Module = extraObject.ModuleName,
                         Options = ToSerializable(extraObject, typesBuilder)
                    }));
               }
               // Extra objects are sorted case-insensitively by InternalName and keyed by their
               // complex type name; two objects mapping to the same name would make ToDictionary
               // throw.
               var data = new {
                    Widgets = widgets,
                    ExtraObjects = extraObjectsToProcess
                       .OrderBy(e => e.Raw.InternalName, StringComparer.OrdinalIgnoreCase)
                       .ToDictionary(e => ExtraObjectsProvider.GetComplexTypeName(e.Raw), e => e.Formatted)
               };

               // Collections are judged by their item primitive types, other options by their own;
               // a null list counts as none because "?.Count > 0" is false on null.
               bool HasPrimitiveType(Option option) {
                    if(option.IsCollection) {
                         return option.ItemPrimitiveTypes?.Count > 0;
                    }
                    return option.PrimitiveTypes?.Count > 0;
               }

               // DefaultValueHandling.Ignore drops properties holding their default (null, false,
               // zero), so null Options or import sets and false flags do not appear in the
               // output.
               var result = JsonConvert.SerializeObject(data, Formatting.Indented, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore });
               File.WriteAllText(programConfig.OutputFilePath, result);
               Log.Info($"Result saved to {programConfig.OutputFilePath}");

               //report problematic types
               foreach(var member in data.Widgets.Values.SelectMany(ListOptions)) {
                    // Flags leaf options with no primitive type, for example an option typed only
                    // by a complex type.
                    if((member.Options == null || member.Options.Count == 0) && !HasPrimitiveType(member)) {
                         Log.Debug($"Member has no primitive type: {member.Member.GetFullName(".")}");
                    }
                    if(member.PrimitiveTypes?.Any(t => t.EqualsIgnoreCase("any")) == true ||
                       member.ItemPrimitiveTypes?.Any(t => t.EqualsIgnoreCase("any")) == true) {//warning! 'any' for members
                         Log.Debug($"Member has 'any' type: {member.Member.GetFullName(".")}");
                    }
               }
               Log.Info($"Metadata is generated successfully");
          }

          /// <summary>
          /// Keeps named, visible properties that are not listed in Rules.UselessOptions, sorts
          /// them case-insensitively by name and maps each to an Option. Returns null instead of an
          /// empty dictionary, so an owner without options serializes the same as one with Options
          /// unset. Duplicate names left after filtering make ToDictionary throw.
          /// </summary>
          private static Dictionary<String, Option> ToSerializable(HierarchicalMember member, StrongType.Builder typesBuilder, String name = null) {
               var options = member.GetAllProps(true)
                    .Where(m => !string.IsNullOrEmpty(m.Name) && !m.IsHidden)
                    .Where(m => m.MemberType == MemberType.Property)
                    .Where(m => !Rules.UselessOptions.Contains(m.InternalName))
                    .OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(m => m.Name, m => {
                         // The name argument carries the outer path during recursion. For widget
                         // "W", option "a" gets "W.a", and its child "b" is built with name "W.a"
                         // and gets "W.a.b".
                         var optionFullName = (String.IsNullOrEmpty(name) ? member.GetFullName(".") : name) + "." + m.Name;
                         StrongType type = BuildStrongType(typesBuilder, m, optionFullName);
                         // Properties are nested only when the type has no complex or item complex
                         // types; otherwise the option refers to those types through ComplexTypes
                         // and ItemComplexTypes instead.
                         bool continueComplexTypeQuery = !type.ComplexTypes.Any() && !type.ItemComplexTypes.Any();
                         var option = new Option(m) {
                              DocID = m.GetFullName("."),
                              IsCollection = type.IsCollection,
                              IsDeprecated = m.IsDeprecated,
                              IsReadonly = m.IsReadOnly,
                              SingularName = type.IsCollection ? StringHelper.GetSingular(m.Name) : null,
                              IsFilterExpr = type.IsFilterExpr,
                              IsFunc = type.IsFunc,
                              IsEvent = type.IsEvent,
                              IsTemplate = type.IsTemplate,
                              IsDataSource = type.IsDataSource,
                              IsPromise = type.IsPromise,
                              IsChangeable = m.ActualFiredEvents?.Any() ?? false,
                              Options = continueComplexTypeQuery ? ToSerializable(m, typesBuilder, optionFullName) : null
                         };
                         // One set collects imports from both primitive passes. It is assigned
                         // only when non-empty, so options without imports keep TypeImports null.
                         var typeImports = new HashSet<Import>();
                         if(type.PrimitiveTypes?.Count > 0) {
                              option.PrimitiveTypes = ProcessPrimitiveTypes(m.TsType, type.PrimitiveTypes, typeImports);
                         }
                         if(type.ItemPrimitiveTypes?.Count > 0) {
                              option.ItemPrimitiveTypes = ProcessPrimitiveTypes(m.TsType, type.ItemPrimitiveTypes, typeImports);
                         }
                         if(typeImports.Count > 0) {
                              option.TypeImports = typeImports;
                         }
                         if(type.ComplexTypes?.Count > 0) {
                              option.ComplexTypes = type.ComplexTypes;
                         }
                         if(type.ItemComplexTypes?.Count > 0) {
                              option.ItemComplexTypes = type.ItemComplexTypes;
                         }
                         // Runs after all type lists are filled, so it sees the option's final
                         // types together with the declared default.
                         DefaultValuesPatch.TryAddUndefinedTypeForDefault(option, m.Default);        //not clean
                         return option;
                    });

               if(options.Count <= 0) {
                    return null;
               }

               return options;
          }

          /// <summary>
          /// Maps each type name to the name emitted, collecting imports as it goes, and checks in
          /// this order. A type referring to the member's TsType is emitted as that type's name,
          /// imported from its file. A reference to a property of that type becomes its last dotted
          /// part. A type listed in KnownTypesImports is emitted by alias or name with its import.
          /// Anything else is kept unchanged, and names starting with "DevExpress." add a default
          /// import from bundles/dx.all named DevExpress. The HashSet drops repeated names.
          /// </summary>
          private static ICollection<String> ProcessPrimitiveTypes(TsType? tsType, IEnumerable<string> types, ICollection<Import> typeImports) {
               var primitiveTypes = new HashSet<String>();
               // Runs once over the whole list before the per-type mapping and adds to the same
               // import set.
               ConditionalTypesPatch.AddImports(types, typeImports);
               foreach(var type in types) {
                    if(tsType.HasValue && TypeImportsPatch.AreSameTypeRefs(type, tsType.Value)) {
                         primitiveTypes.Add(tsType.Value.Name);
                         typeImports.Add(new Import(tsType.Value.Name, tsType.Value.File));
                    } else if(tsType.HasValue && TypeImportsPatch.AreSamePropTypeRefs(type, tsType.Value)) {
                         // For example "a.b.C" yields "C".
                         var lastPart = new PartedString(type, '.').LastPart;
                         primitiveTypes.Add(lastPart);
                         typeImports.Add(new Import(tsType.Value.Name, tsType.Value.File, lastPart));
                    } else if(TypeImportsPatch.KnownTypesImports.ContainsKey(type)) {
                         Import import = TypeImportsPatch.KnownTypesImports[type];
                         primitiveTypes.Add(import.Alias ?? import.Name);
                         typeImports.Add(import);
                    } else {
                         primitiveTypes.Add(type);
                         if(type.StartsWith("DevExpress.")) {
                              typeImports.Add(new Import("default", "bundles/dx.all", "DevExpress"));
                         }
                    }
               }
               return primitiveTypes;
          }

          /// <summary>
          /// Template functions are removed from the actual types before classification. The
          /// builder is also told whether the member has acceptable values and whether it has any
          /// properties.
          /// </summary>
          private static StrongType BuildStrongType(StrongType.Builder builder, HierarchicalMember member, String optionFullName) => builder.Build(
               member.InternalName,
               optionFullName,
               member.ActualTypes.RemoveTemplateFunctions()?.ToArray(),
               member.AcceptableValues?.Length > 0,
               member.GetAllProps(true).Any());

          /// <summary>
          /// Depth-first, pre-order: each option is yielded before its nested options, and an owner
          /// with null or empty Options yields nothing.
          /// </summary>
          private static IEnumerable<Option> ListOptions(OptionsOwner owner) {
               if(owner.Options?.Count > 0) {
                    foreach(var option in owner.Options.Values) {
                         yield return option;
                         foreach(var innerOption in ListOptions(option)) {
                              yield return innerOption;
                         }
                    }
               }
          }
     }
}
