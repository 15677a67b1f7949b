/*
 * Compares module data from the docs against module data from code and records a message for every
 * difference. Validate splits the two key sets, reports docs-only modules as redundant and
 * code-only modules as missing along with their exports, then compares the export lists of modules
 * found on both sides. It throws only after all messages are recorded, and only if there is at
 * least one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExtreme.Infrastructure.Diagnostics;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Topics.ModulesGuideValidator {
    public class ModulesValidator {
        readonly Dictionary<string, IEnumerable<string>> _modulesInDocs;
        readonly Dictionary<string, IEnumerable<string>> _modulesInCode;

        /// <summary>
        /// Null until Validate runs; each run replaces the list, so messages from an earlier run
        /// are not kept.
        /// </summary>
        public List<string> Errors { get; private set; }

        public ModulesValidator(Dictionary<string, IEnumerable<string>> modulesInDocs, Dictionary<string, IEnumerable<string>> modulesInCode) {
            _modulesInDocs = modulesInDocs;
            _modulesInCode = modulesInCode;
        }

        public void Validate() {
            Errors = new List<string>();

            // The third group is later indexed into both dictionaries, so it must hold only names
            // present in both.
            var (redundantModules, missingModules, moduleNames) = _modulesInDocs.Keys.SplitByXor(_modulesInCode.Keys);
            SubmitRedundantModuleErrors(redundantModules);
            SubmitMissingModuleErrors(missingModules);
            SubmitImportValidationErrors(moduleNames);

            // Throwing only after every check has run lets all differences be logged in a single
            // run.
            if(Errors.Any())
                throw new System.Exception("Modules Guide is invalid");
        }

        void SubmitRedundantModuleErrors(IEnumerable<string> redundantModules) {
            foreach(var redundantModuleName in redundantModules)
                SubmitError($"{redundantModuleName} module should be deleted from docs");
        }

        void SubmitMissingModuleErrors(IEnumerable<string> missingModules)
        {
            foreach(var missingModuleName in missingModules) {
                var sb = new StringBuilder();
                sb.AppendLine($"{missingModuleName} module is missing");
                sb.AppendLine("  exports:");
                // Missing modules are looked up in the code data, since only that side has them.
                foreach(string exportName in _modulesInCode[missingModuleName]) {
                    sb.AppendLine($"    - {exportName}");
                }
                SubmitError(sb.ToString());
            }
        }

        void SubmitImportValidationErrors(IEnumerable<string> modules) {
            foreach(var module in modules)
                ValidateExports(module);
        }

        void ValidateExports(string module) {
            var (redundantExports, missingExports, exportNames) =
                _modulesInDocs[module].SplitByXor(_modulesInCode[module]);
            bool hasRedundantExports = redundantExports.Any(),
                 hasMissingExports = missingExports.Any();

            // A module whose exports match on both sides produces no message.
            if(!hasRedundantExports && !hasMissingExports)
                return;

            var sb = new StringBuilder();
            sb.AppendLine($"{module} module has incorrect exports:");
            if(hasRedundantExports) {
                sb.AppendLine("  Redundant exports:");
                foreach(string exportName in redundantExports)
                    sb.AppendLine($"    - {exportName}");
            }
            if(hasMissingExports) {
                sb.AppendLine("  Missing exports:");
                foreach(string exportName in missingExports)
                    sb.AppendLine($"    - {exportName}");
            }
            SubmitError(sb.ToString());
        }

        void SubmitError(string message) {
            Log.Error(message);
            // The full message is logged, but the stored copy loses the trailing newline that
            // AppendLine leaves.
            Errors.Add(message.Trim());
        }
    }
}
