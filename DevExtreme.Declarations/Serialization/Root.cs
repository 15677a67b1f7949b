/*
 * Shape of the whole JSON document: revision and tools version strings, the member surrogates and
 * the type metadata, as Serializer writes and reads it.
 */
using System.Collections.Generic;
using DevExtreme.Declarations.MetaDataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DevExtreme.Declarations.Serialization
{
    class Root
    {
        public string ScriptsRevision { get; set; }
        public string ToolsVersion { get; set; }
        public HierarchicalMemberSurrogate[] Members { get; set; }
        public IReadOnlyDictionary<string, DevExtreme.Declarations.MetaDataModel.TypeMeta> Types { get; set; }
    }
}
