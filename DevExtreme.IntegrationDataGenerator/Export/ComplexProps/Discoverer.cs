/*
 * Walks a widget's option members and builds a descriptor for each option whose type leads to
 * nested properties, linking it to the descriptor of the option that holds it. The walk starts
 * from a top-owner descriptor named after the widget, which is returned along with the flat list.
 * An option whose type allows several object shapes gets one descriptor per shape, each walked
 * further, plus a union descriptor built from them. An option with one shape gets a single
 * descriptor. Options ignored by Config, or without nested props, produce nothing and are not
 * descended into.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.IntegrationDataGenerator.Infrastructure;

namespace DevExtreme.IntegrationDataGenerator.Export.ComplexProps {
    public class Discoverer {
        private readonly IReadOnlyDictionary<string, Alias> _aliases;

        public Discoverer(IReadOnlyDictionary<string, Alias> aliases) {
            _aliases = aliases;
        }

        public (IReadOnlyList<ComplexPropDescr> Descrs, ComplexPropDescr Root) Discover(IEnumerable<HierarchicalMember> propMembers, string widgetName) {
            var result = new List<ComplexPropDescr>();
            var rootDescr = new ComplexPropDescr {
                BaseName = widgetName,
                IsTopOwner = true
            };

            VisitingHelper.Visit<HierarchicalMember, ComplexPropDescr>(
                propMembers,
                (member, visit, owner) => {
                    if (Config.IsIgnoredComplexOption(member, widgetName)) {
                        return;
                    }

                    // Each candidate shape is paired with its own nested members, and shapes with
                    // no nested members are dropped.
                    var complexPropTypes = GetPossibleComplexProps(member)
                        .Select(e => (Member: e.Item1, IsCollectionItem: e.Item2, NestedProps: e.Item1.GetAllProps(expandOptionsMember: true)))
                        .Where(e => e.NestedProps.Any())
                        .ToArray();

                    if (complexPropTypes.Length == 0) {
                        return;
                    }

                    var baseName = member.InternalName;

                    ComplexPropDescr createComplexDescr(bool isCollectionItem, IEnumerable<HierarchicalMember> nestedProps) {
                        var descr = new ComplexPropDescr() {
                            IsCollectionItem = isCollectionItem,
                            OptionName = member.InternalName,
                            BaseName = baseName,
                            Props = PropsExporter.FormatProps(nestedProps, false),
                            Templates = Generator.FormatTemplates(nestedProps)
                                .ToSerializableArray(t => t),
                            Member = member
                        };

                        // Linking happens at creation, so the owner's Nesteds gains the descriptor
                        // at once.
                        descr.AddOwner(owner, member.InternalName, isCollectionItem);

                        return descr;
                    }

                    if (complexPropTypes.Length > 1) {
                        var unionMembers = new List<ComplexPropDescr>();
                        foreach (var (type, isCollection, nested) in complexPropTypes) {
                            var descr = createComplexDescr(isCollection, nested);

                            var aliasInfo = GetComplexOptionAlias(type);
                            // A matching alias replaces the base name and predefined props of this
                            // shape only; the union below keeps the option's own name.
                            if (aliasInfo != null) {
                                (descr.BaseName, descr.PredefinedProps) = aliasInfo;
                            }

                            unionMembers.Add(descr);
                            visit(nested, descr);
                        }

                        // Shape descriptors are added to the result before the union built from
                        // them.
                        result.AddRange(unionMembers);

                        var unionDescr = ComplexPropExporter.BuildComplexPropsUnion(unionMembers);
                        unionDescr.BaseName = baseName;
                        // Pinning the name as ForcedName makes GetActualName return it as is, so a
                        // name clash never prefixes the union with its owner's name.
                        unionDescr.ForcedName = unionDescr.Name;

                        result.Add(unionDescr);
                    } else {
                        var (_, isCollection, nested) = complexPropTypes[0];

                        var descr = createComplexDescr(isCollection, nested);
                        result.Add(descr);
                        visit(nested, descr);
                    }
                }, rootDescr);

            return (result, rootDescr);
        }

        public static IEnumerable<(HierarchicalMember, bool)> GetPossibleComplexProps(HierarchicalMember member) {
            var typeRefs = member.ActualTypes.FindAllMemberRefs()
                .Where(r => !(r.Item1 is EnumMember))
                .ToList();

            // Simple type, no need to dig further
            if (typeRefs.None()) {
                // With no object refs, the member is its own only candidate, and
                // MayBeCollectionItem supplies its collection flag.
                return new[] { (member, MayBeCollectionItem(member)) };
            }

            var collectionRefs = typeRefs.Where(r => r.Item2)
                .Select(r => r.Item1)
                .ToHashSet(new ReferenceComparer<HierarchicalMember>());

            // A member referenced both as a collection and singly keeps only its collection form:
            // refs (A,false), (A,true), (B,false) yield (A,true) and (B,false).
            return typeRefs.Where(e => e.Item2 || !collectionRefs.Contains(e.Item1));
        }

        private Alias GetComplexOptionAlias(HierarchicalMember member) {
            // A missing alias table or an unknown name gives null, and the option keeps its own
            // name.
            if (_aliases?.ContainsKey(member.InternalName) ?? false) {
                return _aliases[member.InternalName];
            }

            return null;
        }

        /// <summary>
        /// Returns <c>true</c> if property can be an itemtemplate property
        /// Doesn't use property name to allow any collection to be rendered as a templated itemsSource
        /// </summary>
        private static bool MayBeCollectionItem(HierarchicalMember member) {
            // True when any actual type is an array whose item types include an object; a null
            // type list gives false.
            return member.ActualTypes?.Any(IsArrayOfObjects) == true;

            bool IsArrayOfObjects(DataType type) {
                if (type is DataTypes.Array arr) {
                    return arr.ItemTypes.Any(i => i.Type == DataTypeName.Object);
                }

                return false;
            }
        }
    }
}
