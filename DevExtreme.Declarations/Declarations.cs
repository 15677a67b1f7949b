/*
 * Holds loaded declarations: the member list, a lookup of TypeMeta by id and two version strings,
 * all set by the constructor.
 */
using System;
using System.Collections.Generic;
using DevExtreme.Declarations.MetaDataModel;

namespace DevExtreme.Declarations {
    public class Declarations {
        public Declarations(IReadOnlyList<HierarchicalMember> members, IReadOnlyDictionary<string, TypeMeta> types, string scriptsRevision, string toolsVersion) {
            Members = members;
            Types = types;
            ScriptsRevision = scriptsRevision;
            ToolsVersion = toolsVersion;
        }

        /// <summary>
        /// A null or empty id throws ArgumentNullException, and an id missing from Types throws a
        /// plain Exception that names it.
        /// </summary>
        public TypeMeta GetType(string id) {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");
            if (!Types.ContainsKey(id))
                throw new Exception("Unable to get TS type by id: '" + id + "'");
            return Types[id];
        }

        public readonly IReadOnlyList<HierarchicalMember> Members;
        public readonly IReadOnlyDictionary<string, TypeMeta> Types;
        public readonly string ScriptsRevision, ToolsVersion;
    }
}
