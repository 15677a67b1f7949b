/*
 * Describes one complex option, either a nested settings object or a collection item, and keeps it
 * linked into a graph of owners and nested descriptors. AddOwner and RemoveOwner always update
 * both ends of a link, so a child's Owners and its parent's Nesteds stay in step. Callers only see
 * read-only views of those links. GetActualName picks the output name and falls back to prefixing
 * with the first owner's name when names clash. CloneWithoutRefs gives a detached copy that can be
 * linked again elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.IntegrationDataGenerator.Model;
using DevExtreme.IntegrationDataGenerator.Model.Types;


namespace DevExtreme.IntegrationDataGenerator.Export.ComplexProps {
    [DebuggerDisplay("{Name}")]
    public class ComplexPropDescr {
        private readonly List<ComplexPropDescrRef> _ownerRefs;
        private readonly List<ComplexPropDescrRef> _nestedRefs;

        /// <summary>
        /// Read-only views over the private lists, so they show later changes made by AddOwner and
        /// RemoveOwner.
        /// </summary>
        public readonly IReadOnlyList<ComplexPropDescrRef> Nesteds;
        public readonly IReadOnlyList<ComplexPropDescrRef> Owners;
        public string OptionName { get; set; }


        /// <summary>
        /// Collection items use the singular of BaseName from GetSingular; all other descriptors
        /// use BaseName as is.
        /// </summary>
        public string Name =>
            IsCollectionItem ? BaseName.GetSingular() : BaseName;

        public Prop[] Props { get; set; }
        public bool IsCollectionItem { get; set; }
        public string[] Templates { get; set; }
        public Dictionary<string, object> PredefinedProps { get; set; }
        public HierarchicalMember Member { get; set; }
        public string ForcedName { get; set; }
        public bool HasNameCollision { get; set; }
        public bool IsTopOwner { get; set; }
        public bool IsUnion { get; set; }
        public string BaseName { get; set; }

        public ComplexPropDescr() {
            _ownerRefs = new List<ComplexPropDescrRef>();
            _nestedRefs = new List<ComplexPropDescrRef>();
            Owners = _ownerRefs.AsReadOnly();
            Nesteds = _nestedRefs.AsReadOnly();
        }

        public void AddOwner(ComplexPropDescrRef ownerRef) => AddOwner(ownerRef.Descr, ownerRef.OptionName, ownerRef.IsCollectionItem);

        public void AddOwner(ComplexPropDescr owner, string optionName, bool isCollection) {
            if (owner == null) {
                throw new ArgumentNullException(nameof(owner));
            }
            // Owners are unique by reference: linking the same owner a second time throws, even
            // with a different option name or collection flag.
            if (_ownerRefs.Any(r => r.Descr == owner)) {
                throw new ArgumentException("Unable to reference same owner twice");
            }

            _ownerRefs.Add(new ComplexPropDescrRef(owner, optionName, isCollection));
            // The mirror link makes this descriptor appear among the owner's Nesteds with the same
            // option name and flag.
            owner._nestedRefs.Add(new ComplexPropDescrRef(this, optionName, isCollection));
        }

        public void RemoveOwner(ComplexPropDescr owner) {
            _ownerRefs.RemoveAll(r => object.Equals(r.Descr, owner));
            owner._nestedRefs.RemoveAll(r => object.Equals(r.Descr, this));
        }

        /// <summary>
        /// A non-empty ForcedName always wins. Without a name clash, Name is used.
        /// </summary>
        public virtual string GetActualName() {
            if (!string.IsNullOrEmpty(ForcedName)) {
                return ForcedName;
            }

            if (!HasNameCollision) {
                return Name;
            }

            // Needs at least one owner at this point; if there are none, indexing Owners throws.
            // Only the first owner is used. Its actual name is found recursively, so clashes up
            // the chain stack their prefixes.
            var ownerDescr = Owners[0].Descr;

            string ownerName = ownerDescr.GetActualName();
            // A top owner's name has RemovePrefix("dx") and LowercaseFirst applied before this
            // descriptor's Name is appended with UppercaseFirst.
            if (ownerDescr.IsTopOwner)
                ownerName = ownerName.RemovePrefix("dx", ignoreCase: true)
                    .LowercaseFirst();

            return ownerName + Name.UppercaseFirst();
        }

        /// <summary>
        /// Props and Templates get new arrays and PredefinedProps gets a new dictionary, but their
        /// elements are shared. Member is cleared, and no owner or nested links are copied.
        /// </summary>
        public ComplexPropDescr CloneWithoutRefs() {
            var clone = new ComplexPropDescr {
                OptionName = OptionName,
                BaseName = BaseName,
                HasNameCollision = HasNameCollision,
                IsCollectionItem = IsCollectionItem,
                IsTopOwner = IsTopOwner,
                IsUnion = IsUnion,
                PredefinedProps = PredefinedProps?.ToDictionary(p => p.Key, p => p.Value),
                Props = Props?.ToArray(),
                Templates = Templates?.ToArray(),
                ForcedName = ForcedName,
                Member = null,
            };
            return clone;
        }
    }
}
