/*
 * Writes TypeScript declaration text into a StringBuilder, tracking an indent level turned into
 * _indent × _tabSize spaces at the start of each line. StartInterface or StartClass writes a
 * header with its opening brace and raises the indent; fields, methods and comments are then
 * appended at that depth, and EndBlock lowers it and closes the brace, so each start needs one
 * matching EndBlock. TsMember subclasses write themselves by calling back into AppendField or
 * AppendMethod through AppendMember. ToString returns everything written so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.IntegrationDataGenerator.TS.Members;

namespace DevExtreme.IntegrationDataGenerator.TS {

    public class TsBuilder {

        private readonly StringBuilder _stringBuilder;

        private readonly int _tabSize;
        /// <summary>
        /// Nesting level counted in tabs, not spaces; StartBlock raises it, EndBlock lowers it and
        /// SetIndent overwrites it.
        /// </summary>
        private int _indent;

        /// <summary>
        /// A passed-in StringBuilder is appended to, so text already in it is kept and counts for
        /// IsEmpty and ToString.
        /// </summary>
        public TsBuilder(int tabSize, int indent = 0, StringBuilder stringBuilder = null) {
            _stringBuilder = stringBuilder ?? new StringBuilder();
            _tabSize = tabSize;
            _indent = indent;
        }

        public bool IsEmpty => _stringBuilder.Length == 0;

        /// <summary>
        /// The copy keeps tab size and indent but gets a new, empty StringBuilder, so no text is
        /// copied.
        /// </summary>
        public TsBuilder Clone() => new TsBuilder(_tabSize, _indent);

        public void StartInterface(string name, string parent = null, bool isExported = true) {
            StartUnit("interface", name, parent, isExported);
        }

        public void StartClass(string name, string parent, bool isExported, bool isDefaultExport) {
            StartUnit("class", name, parent, isExported, isDefaultExport);
        }

        /// <summary>
        /// StartInterface("Props", "Base") at indent 0 gives "export interface Props extends Base
        /// {"; isDefaultExport matters only when isExported is true.
        /// </summary>
        private void StartUnit(string type, string name, string parent, bool isExported, bool isDefaultExport = false) {
            IndentLine();

            if(isExported) {
                if(isDefaultExport) {
                    AppendDefaultExportModifier();
                } else {
                    AppendExportModifier();
                }
            }

            Append(type + " " + name);

            if(!string.IsNullOrEmpty(parent)) {
                Append(" extends " + parent);
            }

            // Separates the header from the brace StartBlock writes.
            Append(" ");

            StartBlock();
        }

        public void AppendMember(TsMember member) {
            member.AppendTo(this);
        }

        /// <summary>
        /// Name "value", type "string" and isRequired false give "value?: string;" on its own
        /// indented line; isStatic puts "static " first.
        /// </summary>
        public void AppendField(string name, string type, bool isRequired = true, bool isStatic = false) {
            IndentLine();

            if(isStatic) {
                AppendStaticModifier();
            }

            Append(name + (isRequired ? "" : "?") + ": " + type + ";");

            NewLine();
        }

        /// <summary>
        /// Writes neither indentation nor a line break, so the caller must place it.
        /// </summary>
        public void AppendVariable(string name, string type) {
            Append("var " + name + ": " + type + ";");
        }

        /// <summary>
        /// At indent 1, tab size 2, with a: string and optional b: number, this gives "  foo(a:
        /// string, b?: number): void;"; with wrapParams each parameter goes on its own line one
        /// level deeper and ")" returns to the method's indent. Null or empty parameters give
        /// "foo()", and an empty returnType drops ": type".
        /// </summary>
        public void AppendMethod(string name, string returnType, IReadOnlyList<TsMethodParam> parameters = null, bool isStatic = false, bool wrapParams = false) {
            IndentLine();

            if(isStatic) {
                AppendStaticModifier();
            }

            Append(name + "(");

            if(!parameters.NoneOrNull()) {
                if(wrapParams) {
                    NewLine();
                    _indent++;
                    IndentLine();
                }

                for(int c = 0; c < parameters.Count; c++) {
                    AppendMethodParam(parameters[c]);
                    // No separator follows the last parameter.
                    if(c < parameters.Count - 1) {
                        Append(",");
                        if(wrapParams) {
                            NewLine();
                            IndentLine();
                        } else {
                            Append(" ");
                        }
                    }
                }

                // Undoes the extra level so later lines keep the method's indent.
                if(wrapParams) {
                    NewLine();
                    _indent--;
                    IndentLine();
                }
            }

            Append(")");

            if(!string.IsNullOrEmpty(returnType)) {
                Append(": " + returnType);
            }

            Append(";");

            NewLine();
        }

        /// <summary>
        /// Writes "{", ends the line and deepens the indent, so the block body sits one level
        /// further in.
        /// </summary>
        public void StartBlock() {
            Append("{");
            EndLine();
            _indent++;
        }

        /// <summary>
        /// The indent drops before "}" so the brace lines up with the line that opened the block;
        /// newLine false leaves that line open. More EndBlock than StartBlock calls make the indent
        /// negative, and IndentLine's new string then throws.
        /// </summary>
        public void EndBlock(bool newLine = true) {
            _indent--;

            IndentLine("}");

            if(newLine) {
                NewLine();
            }
        }

        public void SetIndent(int value) =>
            _indent = value;

        public void AppendStaticModifier() => Append("static ");
        public void AppendExportModifier() => Append("export ");
        public void AppendDefaultExportModifier() => Append("export default ");

        /// <summary>
        /// Raw text with no indentation or line break.
        /// </summary>
        public void Append(string text) {
            _stringBuilder.Append(text);
        }

        public void AppendLine(string text) {
            IndentLine(text);
            NewLine();
        }

        public void NewLine() {
            _stringBuilder.AppendLine();
        }

        public override string ToString() => _stringBuilder.ToString();

        public void AppendComments(IEnumerable<string> comments) {
            if(comments != null) {
                AppendLine("/**");
                foreach(var comment in comments.Where(c => !string.IsNullOrEmpty(c))) {
                    AppendLine(comment);
                }
                AppendLine(" */");
            }
        }

        public void AppendComment(string comment) {
            if(!string.IsNullOrEmpty(comment)) {
                AppendLine("/** " + comment + " */");
            }
        }

        /// <summary>
        /// Indent 2 with tab size 4 gives 8 spaces before the optional text.
        /// </summary>
        protected void IndentLine(string text = null) {
            _stringBuilder.Append(new string(' ', _indent * _tabSize));
            if(!string.IsNullOrEmpty(text)) {
                _stringBuilder.Append(text);
            }
        }

        protected void EndLine() {
            _stringBuilder.AppendLine();
        }

        private void DeleteLast() {
            _stringBuilder.Length--;
        }

        /// <summary>
        /// Gives "name" or, when optional, "name?", then ": type" only when a type is set, e.g.
        /// "b?: number".
        /// </summary>
        private void AppendMethodParam(TsMethodParam param) {
            Append(param.Name);

            if(!param.IsRequired) {
                Append("?");
            }

            if(!string.IsNullOrEmpty(param.Type)) {
                Append(": " + param.Type);
            }
        }
    }
}
