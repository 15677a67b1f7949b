/*
 * A Json.NET custom-creation converter that builds each HierarchicalMemberSurrogate with a
 * reference back to this manager. It also keeps a full-name registry of HierarchicalMember
 * objects.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DevExtreme.Declarations.Serialization {
    internal class SurrogateManager : CustomCreationConverter<HierarchicalMemberSurrogate> {
        private readonly Dictionary<string, HierarchicalMember> _members;

        public SurrogateManager() {
            _members = new Dictionary<string, HierarchicalMember>();
        }

        public override HierarchicalMemberSurrogate Create(Type objectType) {
            if(objectType != typeof(HierarchicalMemberSurrogate)) {
                // Only the surrogate type is served; any other requested type throws.
                throw new InvalidOperationException();
            }

            return new HierarchicalMemberSurrogate(this);
        }

        public void RegisterMember(HierarchicalMember member, string fullName) {
            // Registering a name that already exists overwrites the earlier member.
            _members[fullName] = member;
        }

        /// <summary>
        /// An unregistered name throws KeyNotFoundException.
        /// </summary>
        public HierarchicalMember GetMember(string fullName) => _members[fullName];
    }
}
