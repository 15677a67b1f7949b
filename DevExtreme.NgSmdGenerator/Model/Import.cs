/*
 * Describes one TypeScript import as an exported name, an optional alias and a module path,
 * checked and normalized once in the constructor and read-only afterward.
 */
using System;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.NgSmdGenerator.Model {
    internal struct Import {
        public readonly string Name;
        public readonly string Alias;
        public readonly string Path;

        public Import(string name, string path, string alias = null) {
            if(String.IsNullOrEmpty(name)) {
                throw new ArgumentNullException(nameof(name));
            }

            if(String.IsNullOrEmpty(path)) {
                throw new ArgumentNullException(nameof(path));
            }

            // Only the name default needs an alias; any other name may leave Alias null.
            if(name.EqualsIgnoreCase("default") && String.IsNullOrEmpty(alias)) {
                throw new ArgumentNullException(nameof(alias), "Default export must have an alias");
            }

            this.Name = name;
            this.Alias = alias;
            // Backslashes become forward slashes before the suffix calls, so a path such as
            // core\element.d.ts from the patches reaches them as core/element.d.ts.
            this.Path = path
                .Replace("\\", "/")
                .RemoveSuffix(".d.ts", false)
                .RemoveSuffix(".ts", false);
        }
    }
}
