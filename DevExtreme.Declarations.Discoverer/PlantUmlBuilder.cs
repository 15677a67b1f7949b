/*
 * Builds PlantUML text in a string builder. Each AddClass call appends one object block listing
 * properties as "type name" and methods as "type name()", followed by one upward inheritance arrow
 * per parent name. ToString wraps the accumulated text between @startuml and @enduml lines.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DevExtreme.Declarations.Discoverer {
    internal class PlantUmlBuilder {
        private const string TAB = "  ";
        private static string NL = Environment.NewLine;
        private readonly StringBuilder _sb;

        public PlantUmlBuilder() {
            _sb = new StringBuilder();
        }

        public void AddClass(string className, IEnumerable<string> parentClassNames, IEnumerable<(string internalName, string typesString)> props, IEnumerable<(string internalName, string typesString)> methods) {
            _sb.AppendLine($"object {className} {{");
            foreach (var (internalName, typesString) in props) {
                _sb.AppendLine($"{TAB}{typesString} {internalName}");
            }
            foreach (var (internalName, typesString) in methods) {
                _sb.AppendLine($"{TAB}{typesString} {internalName}()");
            }
            _sb.AppendLine("}");

            // Writes one arrow per parent name; an empty parent list writes none.
            foreach (var parentClassName in parentClassNames) {
                _sb.AppendLine($"{parentClassName} <|-up- {className}");
            }
            _sb.AppendLine();
        }

        /// <summary>
        /// Leaves the builder's content in place, so a later call returns the same text plus
        /// whatever was added in between.
        /// </summary>
        public override string ToString() {
            return "@startuml DevExtreme" + NL + NL
                + _sb.ToString()
                + NL + NL + "@enduml";
        }
    }
}
