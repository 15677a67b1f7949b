/*
 * Builds and recognizes stub markers of the form [field:docID], where field is descr or depNote,
 * and maps the field text to a StubField.
 */
using System.Text.RegularExpressions;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Descriptions.Injector {
    public class Stubs {
        public const string PREFIX = "[";
        public const string POSTFIX = "]";

        public const string DESCR = "descr";
        public const string DEP_NOTE = "depNote";

        /// <summary>
        /// The lazy docID group stops at the first closing bracket, so "[descr:A.b] x]" yields
        /// docID "A.b"; a stub with an empty docID never matches.
        /// </summary>
        static readonly Regex _stubRegex = new Regex(@"\[(?<field>descr|depNote):(?<docID>.+?)\]", RegexOptions.Compiled);

        public static string Description(string member) {
            return PREFIX + DESCR + ':' + member + POSTFIX;
        }

        public static string DeprecationNote(string member) {
            return PREFIX + DEP_NOTE + ':' + member + POSTFIX;
        }

        public static MatchCollection GetStubMatches(string text) {
            return _stubRegex.Matches(text);
        }

        /// <summary>
        /// The regex admits only descr or depNote, so the default branch is reached only through
        /// other callers, and it falls back to the short description.
        /// </summary>
        public static StubField ParseField(string stub, string rawField) {
            switch (rawField) {
                case DESCR:
                    return StubField.None;
                case DEP_NOTE:
                    return StubField.DepNote;
                default:
                    Log.Warn("Unknown stub field: " + rawField + " in " + stub);
                    return StubField.None;
            }
        }
    }

    public enum StubField {
        /// <summary>
        /// None stands for the plain descr stub, which reads shortDescription.
        /// </summary>
        None = 0,
        DepNote
    }
}
