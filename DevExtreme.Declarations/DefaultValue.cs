/*
 * Base for default values in two forms: Scalar holds one string, and MemberValue holds a settable
 * name-to-value dictionary that stays null until it is assigned.
 */
using System.Collections.Generic;

namespace DevExtreme.Declarations {
    public class DefaultValue {
        #region inner classes

        public class Scalar : DefaultValue {
            public Scalar(string value) {
                Value = value;
            }

            public readonly string Value;
        }

        public class MemberValue : DefaultValue {
            public IDictionary<string, string> Values { get; set; }
        }
        #endregion
    }
}
