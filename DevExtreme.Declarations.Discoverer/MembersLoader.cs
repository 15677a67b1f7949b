/*
 * Turns raw member and type metadata into a linked member hierarchy. Each raw member is parsed,
 * merged through MergingSet with any earlier member of the same registration name, and registered
 * in a MemberCollectionBuilder. After that loop, extra members are registered, widget members are
 * linked to their options members and enum types are registered. The builder then resolves
 * references, and a final pass fills in namespaces. OnMemberAdded subscribers see each parsed
 * member as it is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations.Discoverer.Parsing;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;
using Newtonsoft.Json;

namespace DevExtreme.Declarations.Discoverer {
    public class MembersLoader {
        private const string DOCID_RELATIVE_PREFIX = "#";
        private const char DOCID_SPLITTER = '.';
        private readonly IMemberMerger _memberMerger;
        private readonly MembersFileParser _memberParser;
        public IEnumerable<string> ProtectedFromOverwriting { get; set; }
        public IEnumerable<ExtraMemberRegRecord> ExtraMembers { get; set; }
        public static IEqualityComparer<Member> MemberRefComparer = new ReferenceComparer<Member>();

        /// <summary>
        /// Maps an InternalName to the declared namespace that SetMissingNamespaces forces on it.
        /// </summary>
        private static readonly Dictionary<string, string> OldNamespaces = new Dictionary<string, string> {
            ["PivotGridDataSourceOptions"] = "DevExpress.data",
            ["XmlaStoreOptions"] = "DevExpress.data",
            ["ComponentOptions"] = "DevExpress",
            ["DOMComponentOptions"] = "DevExpress",
        };
        

        public MembersLoader(MembersFileParser memberParser, IMemberMerger memberMerger) {
            _memberParser = memberParser;
            _memberMerger = memberMerger;
        }

        public event Action<HierarchicalMember, PartedString> OnMemberAdded;

        public struct LoadResult {
            public readonly IReadOnlyCollection<HierarchicalMember> AllMembers;
            public readonly IReadOnlyCollection<HierarchicalMember> RootMembers;
            public LoadResult(IReadOnlyCollection<HierarchicalMember> allMembers, IReadOnlyCollection<HierarchicalMember> rootMembers) {
                AllMembers = allMembers;
                RootMembers = rootMembers;
            }
        }


        public LoadResult Load(IReadOnlyCollection<MemberMeta> rawMembersMeta, IReadOnlyDictionary<string, TypeMeta> types) {
            // This query is lazy: the enum members are created only when they are registered near
            // the end of Load.
            var enums = types.Where(pair => pair.Value.Kind == MetaKind.Enum)
                .Select(pair => ParseEnumMember(pair.Key, pair.Value));
            
            var members = new PostParsingProcessor().Process(rawMembersMeta).ToArray();

            var set = new MergingSet(_memberMerger);

            // Each protected name gets a random GUID, which replaces it as the first registration
            // part.
            var protectedFromOverwriting = ProtectedFromOverwriting?.ToDictionary(e => e, e => Guid.NewGuid().ToString());
            var optionsTypeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            var builder = new MemberCollectionBuilder();
            var memberNames = new Dictionary<Member, PartedString>();

            Log.Info("Building members");
            foreach (var rawMeta in members) {
                HierarchicalMember member;
                PartedString regName;
                try {
                    (member, regName) = ParseMember(rawMeta);
                } catch (MemberBuildException e) {
                    var message = new System.Text.StringBuilder();
                    message.AppendLine("Member building failed");
                    message.AppendLine($"RawMeta: {JsonConvert.SerializeObject(rawMeta)}");
                    Log.Error(e, message.ToString());
                    continue;
                }
                
                // Records the first name part without its Options suffix, so that a widget and its
                // options member can be paired after the loop.
                if (MemberNameProvider.IsOptionsMember(member.DocID[0])) {
                    optionsTypeNames.Add(regName[0].RemoveSuffix("Options"));
                }
                // Members under a protected name are moved to the GUID node, so a later
                // registration under the plain name creates a separate node instead of replacing
                // them.
                if (protectedFromOverwriting?.ContainsKey(regName[0]) == true) {
                    regName[0] = protectedFromOverwriting[regName[0]];
                }
                // Ensure returns the member already stored under this name and type, with the new
                // one merged into it. The same instance can therefore be registered and reported
                // several times.
                var setMember = set.Ensure(regName.Value, member.MemberType, member);
                builder.Register(setMember, regName.Parts);
                memberNames[setMember] = regName;
                OnMemberAdded?.Invoke(setMember, memberNames[setMember]);
            }

            if (ExtraMembers?.Any() == true) {
                foreach (var extraMemberRegRecord in ExtraMembers) {
                    builder.Register(extraMemberRegRecord.Member, extraMemberRegRecord.MemberPath);
                }
            }

            // A protected name is looked up under the GUID it was registered with.
            string RegisteredName(string name) => protectedFromOverwriting?.GetValueOrDefault(name) ?? name;
            // Only names whose top member is a WidgetMember are linked. For widget X, the options
            // member is the top member named XOptions, and OptionsTypeID is set only when types
            // contains ModuleName.XOptions.
            foreach (var optionsTypeName in optionsTypeNames) {
                var member = builder.GetTopMember(RegisteredName(optionsTypeName));
                if (member is WidgetMember widgetMember) {
                    widgetMember.OptionsMember = builder.GetTopMember(RegisteredName(optionsTypeName + "Options"));
                    var optionsFQName = widgetMember.ModuleName + "." + optionsTypeName + "Options";
                    if (types.ContainsKey(optionsFQName)) {
                        widgetMember.OptionsTypeID = optionsFQName;
                    }
                    
                    // The patch callback replaces the options member's DocID with the string it
                    // receives, split on dots.
                    Patching.ApplyPatch((string)widgetMember.OptionsMember.DocID, widgetMember.OptionsMember.InternalName,
                        docid => widgetMember.OptionsMember.DocID = new PartedString(docid, '.'));
                }
            }

            // Enums go into the tree under their two-part DocID path before ResolveReferences
            // builds the tree.
            foreach (var enumMember in enums) {
                builder.Register(enumMember, enumMember.DocID.Parts);
            }
            
            var (allMembers, rootMembers) = builder.ResolveReferences();

            Log.Info("Applying post-building modifications (namespaces and categories)...");
            SetMissingNamespaces(allMembers);
            Log.Info($"Total members built: {allMembers.Count} ({rootMembers.Count} root members)");

            return new LoadResult(allMembers, rootMembers);
        }
        
        private (HierarchicalMember member, PartedString regName) ParseMember(MemberMeta rawMeta) {
            HierarchicalMember member = _memberParser.FillMember(CreateMember(rawMeta), rawMeta.Tags);
            member.FileNamespace = rawMeta.FileNamespace;
            member.IsOptionalVal = rawMeta.IsOptional;
            member.SourceLocations = FileLocation.CreateSourceLocation();
            member.SourceLocations.Add(rawMeta.SourceLocation);
            member.TsType = rawMeta.Type;
            // The registration name comes from the DocID, name and type that the parser filled in
            // from the tags.
            var regName = MemberNameProvider.BuildRegName(member.DocID, member.Name, member.MemberType);
            return (member, regName);
        }

        public static EnumMember ParseEnumMember(string typeName, TypeMeta typeMeta) {
            var valueType = typeMeta.ValueType;
            var name = typeName.Split('.').Last();
            // The data type name is the value type in upper camel case. A value type of "string",
            // in any letter case, maps to String, and any other value type maps to Number.
            var member = new EnumMember(new DataType(valueType.ToUpperCamelCase(), valueType.ToLower() == "string" ? DataTypeName.String : DataTypeName.Number), 
                typeMeta.Values.Select(v => new EnumMember.Item(v)).ToArray());
            // For the type name ui.Format, the enum gets the Name Format and the DocID
            // Enums.Format.
            member.DocID = new PartedString("Enums." + name, DOCID_SPLITTER);
            member.Name = name;
            member.InternalName = name;

            return member;
        }

        private static HierarchicalMember CreateMember(MemberMeta rawMeta) {
            // A non-empty OptionsType makes a WidgetMember with no options member yet.
            return !string.IsNullOrEmpty(rawMeta.OptionsType) 
                ? new WidgetMember(null)
                : new HierarchicalMember();
        }
        
        /// <summary>
        /// Resolves a DocID that starts with # against a base. With the base a.b.c, #text becomes
        /// a.b.text; with an empty base it becomes text. Null, empty and non-relative IDs are
        /// returned unchanged.
        /// </summary>
        public static string NormalizeRelativeDocID(string docID, PartedString baseID) {
            if (string.IsNullOrEmpty(docID) || !docID.StartsWith(DOCID_RELATIVE_PREFIX)) return docID;
            if (string.IsNullOrEmpty(baseID.Value)) return docID.Substring(DOCID_RELATIVE_PREFIX.Length);
            var baseParts = baseID.Parts.ToArray();
            baseParts[baseParts.Length - 1] = docID.Substring(DOCID_RELATIVE_PREFIX.Length);
            return string.Join(DOCID_SPLITTER.ToString(), baseParts);
        }

        private static void SetMissingNamespaces(IEnumerable<HierarchicalMember> members) {
            foreach (var hierarchicalMember in members) {
                if (hierarchicalMember is WidgetMember rm) {
                    // Options members take their widget's file namespace, overwriting any they
                    // had.
                    rm.OptionsMember.FileNamespace = hierarchicalMember.FileNamespace;
                }

                if (OldNamespaces.ContainsKey(hierarchicalMember.InternalName)) {
                    // An override equal to the namespace already computed only logs a warning;
                    // otherwise it becomes the DeclaredNamespace.
                    if (OldNamespaces[hierarchicalMember.InternalName].Equals(hierarchicalMember.GetNamespace())) {
                        Log.Warn("Namespace overriding has no effect and can be removed: " + OldNamespaces[hierarchicalMember.InternalName] + " - " + hierarchicalMember.InternalName);
                    } else {
                        hierarchicalMember.DeclaredNamespace = OldNamespaces[hierarchicalMember.InternalName];
                    }
                }

                // JsNamespace is the member's own DeclaredNamespace or, through GetOwnOrFromOwner,
                // one taken from its owners.
                hierarchicalMember.JsNamespace = hierarchicalMember.GetOwnOrFromOwner(m => m.DeclaredNamespace);
            }
        }
    }
}
