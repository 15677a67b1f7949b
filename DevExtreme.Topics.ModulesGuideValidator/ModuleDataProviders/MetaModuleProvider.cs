/*
 * Reads module data from a JSON file whose Modules object maps each module name to an object. The
 * property names of that object become the module's exports, and their values are ignored.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using DevExtreme.Infrastructure.Helpers;
using Newtonsoft.Json;

namespace DevExtreme.Topics.ModulesGuideValidator.ModuleDataProviders {
    public class MetaModuleProvider: IModuleDataProvider {
        struct ModulesMeta {
            public Dictionary<string, Dictionary<string, object>> Modules;
        }
        readonly string _modulesMetaFileName;
        readonly IFileSystem _io;

        public MetaModuleProvider(string modulesMetaFileName, IFileSystem io) {
            _io = io;
            _modulesMetaFileName = modulesMetaFileName;
        }

        /// <summary>
        /// The whole file is read and deserialized again on each call.
        /// </summary>
        public Dictionary<string, IEnumerable<string>> GetModulesData()
            => JsonConvert.DeserializeObject<ModulesMeta>(_io.File.ReadAllText(_modulesMetaFileName))
                .Modules
                .ToDictionary<string, Dictionary<string, object>, IEnumerable<string>>(v => v.Keys);
    }
}
