/*
 * Contract for sources that return module names mapped to their export names.
 */
using System.Collections.Generic;

namespace DevExtreme.Topics.ModulesGuideValidator.ModuleDataProviders {
    public interface IModuleDataProvider {
        Dictionary<string, IEnumerable<string>> GetModulesData();
    }
}
