using System.Collections.Generic;

namespace DevExtreme.IntegrationDataGenerator.Serialization {

    public struct Model {

        public readonly IReadOnlyDictionary<string, IReadOnlyDictionary<string, MemberData>> Modules;

        public Model(IReadOnlyDictionary<string, IReadOnlyDictionary<string, MemberData>> modules) {
            Modules = modules;
        }
    }

    /// <summary>
    /// One export of a module. Only the export names, the keys of a module's object, are read, so
    /// an export's own properties are not kept.
    /// </summary>
    public struct MemberData {
    }

    /// <summary>
    /// Reads JSON shaped as an object with a "Modules" property and returns only that module map.
    /// </summary>
    public class ModuleMetaSerializer {

        /// <summary>
        /// Throws on malformed JSON through Newtonsoft.Json; a missing "Modules" property leaves
        /// the result null.
        /// </summary>
        public static IReadOnlyDictionary<string, IReadOnlyDictionary<string, MemberData>> Deserialize(string json) {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Model>(json).Modules;
        }
    }
}
