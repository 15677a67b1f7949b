/*
 * Pairs member metadata with a name-keyed type table. The members are copied into an array at
 * construction, while the types dictionary is kept as passed.
 */
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.Declarations.MetaDataModel {
    public class DeclarationsMeta {
        public readonly IEnumerable<MemberMeta> Members;
        public readonly IReadOnlyDictionary<string, TypeMeta> Types;

        public DeclarationsMeta(IEnumerable<MemberMeta> members, IReadOnlyDictionary<string, TypeMeta> types) {
            Members = members.ToArray();
            Types = types;
        }
    }
}
