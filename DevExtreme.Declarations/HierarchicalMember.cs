/*
 * Models documented members as a tree of owner and nested links plus a graph of base members, and
 * resolves values by walking those links. AddNested attaches a member and makes this its single
 * owner, while BorrowNested lists a member here without taking ownership; AddBase records
 * inheritance in both directions. GetActual falls back from a member to its bases depth-first,
 * GetOwnOrFromOwner falls back to the owner's values, and full names and namespaces are built by
 * walking up the owner chain. GetAllProps merges a member's own nested members with those of its
 * bases, letting nearer names hide farther ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace DevExtreme.Declarations {
    public class HierarchicalMember: Member {
        private readonly List<HierarchicalMember> _baseMembers;
        private readonly List<HierarchicalMember> _inheritedMembers;

        protected readonly List<HierarchicalMember> _nestedMembers;

        /// <summary>
        /// Read-only views that wrap the private lists, so they show later additions and removals.
        /// </summary>
        public readonly IReadOnlyList<HierarchicalMember> BaseMembers;
        public readonly IReadOnlyList<HierarchicalMember> NestedMembers;
        public readonly IReadOnlyList<HierarchicalMember> InheritedMembers;

        /// <summary>
        /// Set only by AddNested and cleared only by RemoveNested when this is the owner.
        /// </summary>
        public HierarchicalMember Owner { get; private set; }
        public HierarchicalMember Replacement { get; set; }

        public HierarchicalMember():base() {
            _baseMembers = new List<HierarchicalMember>();
            BaseMembers = _baseMembers.AsReadOnly();

            _nestedMembers = new List<HierarchicalMember>();
            NestedMembers = _nestedMembers.AsReadOnly();

            _inheritedMembers = new List<HierarchicalMember>();
            InheritedMembers = _inheritedMembers.AsReadOnly();

            // Leaves DocAttributes non-null after construction, so its flags can be read without a
            // null check.
            DocAttributes = DocAttributes ?? new DocumentationAttributes();
        }

        public void AddNested(HierarchicalMember member) {
            if(member == null)
                throw new ArgumentNullException(nameof(member));
            if(member == this)
                throw new ArgumentException("Cyclic references are not allowed");
            // A member can have only one owner; BorrowNested is how a second parent lists it.
            if(member.Owner != null)
                throw new InvalidOperationException("Member already has owner");
            this._nestedMembers.Add(member);
            member.Owner = this;
        }

        /// <summary>
        /// Does not change Owner, so the borrowed member's full name and namespace still come from
        /// its real owner. Adding the same member twice is not checked.
        /// </summary>
        public void BorrowNested(HierarchicalMember member) {
            if(member == null)
                throw new ArgumentNullException(nameof(member));
            if(member == this)
                throw new ArgumentException("Cyclic references are not allowed");
            this._nestedMembers.Add(member);
        }

        /// <summary>
        /// Owner is cleared only when this is the member's owner, so a member borrowed here keeps
        /// its real owner.
        /// </summary>
        public bool RemoveNested(HierarchicalMember member) {
            if(member.Owner == this)
                member.Owner = null;
            return this._nestedMembers.Remove(member);
        }

        public void AddBase(HierarchicalMember member) {
            if(member == null)
                throw new ArgumentNullException(nameof(member));
            if(member == this)
                throw new ArgumentException("Cyclic references are not allowed");
            // The base also lists this member among its InheritedMembers.
            member._inheritedMembers.Add(this);
            this._baseMembers.Add(member);
        }
        public bool RemoveBase(HierarchicalMember member) {
            return this._baseMembers.Remove(member);
        }

        public virtual string GetFullName(string separator = ".") {
            return string.Join(separator, GetFullNameParts());
        }
        public IEnumerable<string> GetFullNameParts() {
            return GetOwnersAndSelf().Select(m => m.InternalName);
        }
        /// <summary>
        /// Pushes from this member up to the root, so the stack enumerates root first and this
        /// member last. For example, "text" owned by "editorOptions" owned by "dxForm" yields
        /// dxForm, editorOptions, text, and GetFullName returns "dxForm.editorOptions.text".
        /// </summary>
        public IEnumerable<HierarchicalMember> GetOwnersAndSelf() {
            var stack = new Stack<HierarchicalMember>();
            for(var m = this; m != null; m = m.Owner)
                stack.Push(m);
            return stack;
        }
        public IReadOnlyCollection<AcceptableValue> ActualAcceptableValues => GetActual(m => m.AcceptableValues);
        public IReadOnlyDictionary<string, DefaultValue> ActualConditionalDefaults => GetActual(m => m.ConditionalDefaults);
        public DefaultValue ActualDefault => GetActual(m => m.Default);
        public string ActualDescription => GetActual(m => m.Description);
        public IReadOnlyCollection<string> ActualFiredEvents => GetActual(m => m.FiredEvents);
        public IReadOnlyCollection<DataType> ActualReturnTypes => GetActual(m => m.ReturnTypes);
        public IReadOnlyCollection<DataType> ActualTypes => GetActual(m => m.Types);
        /// <summary>
        /// A member is wrappable when it is not hidden and it or any transitive base has the
        /// IsWrappable flag.
        /// </summary>
        public bool IsWrappable => !IsHidden && GetBaseMembersAndSelf().Any(m => m.Flags.HasFlag(Flags.IsWrappable));

        /// <summary>
        /// Returns the member's own value if it is non-null. Otherwise it searches the bases
        /// depth-first, in the order they were added, and returns the first non-null value. An
        /// empty array counts as non-null and ends the search. A getter returning a non-nullable
        /// value type always returns the member's own value.
        /// </summary>
        public T GetActual<T>(Func<HierarchicalMember, T> getter) {
            if(getter(this) != null)
                return getter(this);

            foreach(var b in this._baseMembers) {
                T result = b.GetActual(getter);
                if(result != null)
                    return result;
            }
            return default;
        }
        /// <summary>
        /// Unlike GetActual, this member's own bases are never consulted; only the owner's own
        /// value and the owner's bases are.
        /// </summary>
        public T GetOwnOrFromOwner<T>(Func<HierarchicalMember, T> getter) {
            //overrides work either explicitly via own values
            if(getter(this) != null)
                return getter(this);

            //or via owner's inheritance
            if(Owner == null)
                return default;
            return Owner.GetActual(getter);
        }

        /// <summary>
        /// Uses the non-empty DeclaredNamespace of this member or its nearest owner. Failing that,
        /// it uses this member's own FileNamespace, not the owner's.
        /// </summary>
        public string GetNamespace() {
            return GetDeclaredNamespace() ?? FileNamespace;
        }

        /// <summary>
        /// Own nested members are yielded first, and a widget lists its options member's nested
        /// members ahead of its own. Base members' props follow, skipped when their name, compared
        /// case-insensitively, was already yielded. For example, an own "Width" hides a base
        /// "width". Duplicates among the own members are not filtered.
        /// </summary>
        public IEnumerable<HierarchicalMember> GetAllProps(bool expandOptionsMember = true) {
            var ignoredMemberNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var nested in
                (expandOptionsMember && this is WidgetMember wm
                    ? wm.OptionsMember?.NestedMembers.Concat(NestedMembers) ?? NestedMembers : NestedMembers)) {
                yield return nested;
                ignoredMemberNames.Add(nested.InternalName);
            }

            foreach (var nested in BaseMembers.SelectMany(m => m.GetAllProps(expandOptionsMember))) {
                if (!ignoredMemberNames.Contains(nested.InternalName)) {
                    yield return nested;
                    ignoredMemberNames.Add(nested.InternalName);
                }
            }
        }

        public bool CheckOwnersAndSelf(Predicate<HierarchicalMember> predicate) {
            return CheckOwnersAndSelf(this, predicate);
        }
        private static bool CheckOwnersAndSelf(HierarchicalMember member, Predicate<HierarchicalMember> predicate) {
            if(member == null)
                return false;
            // Walks up the owner chain and stops at the first member that matches. Returns false
            // when no member does.
            return (predicate(member)) || CheckOwnersAndSelf(member.Owner, predicate);
        }

        public IEnumerable<HierarchicalMember> GetNestedMembersAndSelf() {
            return GetNestedMembersAndSelf(this);
        }
        /// <summary>
        /// Pre-order, depth-first walk over NestedMembers, borrowed members included.
        /// </summary>
        private static IEnumerable<HierarchicalMember> GetNestedMembersAndSelf(HierarchicalMember member) {
            yield return member;
            foreach(var nested in member.NestedMembers.SelectMany(GetNestedMembersAndSelf))
                yield return nested;
        }

        public IEnumerable<HierarchicalMember> GetBaseMembersAndSelf() {
            return GetBaseMembersAndSelf(this);
        }
        private static IEnumerable<HierarchicalMember> GetBaseMembersAndSelf(HierarchicalMember member) {
            yield return member;
            foreach(var b in member.BaseMembers.SelectMany(GetBaseMembersAndSelf))
                yield return b;
        }

        private string GetDeclaredNamespace() {
            // An empty string is treated like null, so the owner is consulted.
            if(!string.IsNullOrEmpty(DeclaredNamespace))
                return DeclaredNamespace;
            return Owner?.GetDeclaredNamespace();
        }
    }
}
