/*
 * Walks the member graph depth first from each wrappable widget, classifying each member with
 * Distinctor and turning it into an Entry of framework names through NameBuilder. Recursion
 * follows a member's own and inherited properties as well as members referenced from its types.
 * The membersSet field stops revisits and cycles. Generate then drops entries with no names and
 * sorts the rest by key.
 */
using DevExtreme.Declarations;
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.WebSite.SyntaxDataGenerator.DataModel;
using DataType = DevExtreme.Declarations.DataType;
using static DevExtreme.Declarations.DataTypes;

namespace DevExtreme.WebSite.SyntaxDataGenerator {
    public class Generator {
        HierarchicalMemberCollection _memberCollection;
        /// <summary>
        /// Keyed by the dotted full name; Add throws if two distinct members produce the same full
        /// name.
        /// </summary>
        readonly Dictionary<string, Entry> Entries = new Dictionary<string, Entry>();

        /// <summary>
        /// A member is marked even when it yields no entry, so it is never classified twice.
        /// </summary>
        HashSet<HierarchicalMember> membersSet = new HashSet<HierarchicalMember>();

        public Generator(HierarchicalMemberCollection memberCollection) {
            _memberCollection = memberCollection;
        }

        IList<HierarchicalMember> GetProps(HierarchicalMember member) {
            // Only Property members are followed; methods and other member types among the props
            // or inherited members are dropped.
            return member.GetAllProps(true).Concat(member.InheritedMembers).Where(o => o.MemberType == MemberType.Property).ToList();
        }

        IList<HierarchicalMember> GetRefs(HierarchicalMember member) {
            var result = new List<HierarchicalMember>();
            // A member without types contributes no references.
            foreach (var parentType in member.Types ?? Enumerable.Empty<DataType>()) {
                var refs = DataTypes.GetAllMemberRefs(parentType).Select(m => m.Member);
                result.AddRange(refs);
            }
            return result;
        }

        void ProcessProps(HierarchicalMember member) {
            if (membersSet.Contains(member)) return;
            // Marking before recursing lets a member that references itself, directly or
            // indirectly, terminate.
            membersSet.Add(member);

            var entry = ProcessMember(member.InternalName, Distinctor.GetEntryKind(member));

            // A null entry (Unknown or Function) also stops the descent into that member's
            // properties and references.
            if(entry == null) return;

            Entries.Add(member.GetFullName("."), entry);

            foreach(var prop in GetProps(member)) {
                ProcessProps(prop);
            }

            foreach(var refMember in GetRefs(member)) {
                ProcessProps(refMember);
            }
        }

        public Root Generate() {
            foreach(var widget in _memberCollection.WrappableMembers) {
                ProcessProps(widget);
            }

            // Plain properties often have no names at all, for example "width", whose Vue name is
            // null; such entries are filtered out before sorting.
            return new Root {
                Entries = Entries.Where(e => !e.Value.IsEmpty)
                                 .OrderBy(e => e.Key)
                                 .ToDictionary()
            };
        }

        Entry ProcessMember(string name, EntryKind entryKind) {
            // Default Vue name for plain properties; it may be null, and the Event, Widget,
            // Collection and Object branches overwrite it.
            var entry = new Entry {
                Vue = NameBuilder.VuePropertyName(name)
            };

            switch (entryKind) {
                case EntryKind.Widget:
                    entry.Angular = NameBuilder.AngularComponentName(name);
                    entry.React = NameBuilder.ReactComponentName(name);
                    entry.Vue = NameBuilder.VueComponentName(name);
                    return entry;

                case EntryKind.Property:
                    return entry;

                case EntryKind.Event:
                    entry.Vue = NameBuilder.VueEventName(name);
                    return entry;

                case EntryKind.Collection:
                    // All three collection names are built from the singular form of the member
                    // name.
                    var singleName = StringHelper.GetSingular(name);
                    entry.Angular = NameBuilder.AngularCollectionName(singleName);
                    entry.React = NameBuilder.ReactCollectionName(singleName);
                    entry.Vue = NameBuilder.VueCollectionName(singleName);
                    return entry;

                case EntryKind.Object:
                    entry.Angular = NameBuilder.AngularObjectName(name);
                    entry.React = NameBuilder.ReactObjectName(name);
                    entry.Vue = NameBuilder.VueObjectName(name);
                    return entry;

                // Unknown and Function, and any other kind, yield null, which tells ProcessProps
                // to skip the member.
                default:
                    return null;
            }
        }
    }
}
