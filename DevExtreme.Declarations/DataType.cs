/*
 * Base of every declared type: it holds a display name and a DataTypeName tag, both set by the
 * constructor, and makes TypeName and Stringify virtual so subclasses can compute either one.
 */
using System;

namespace DevExtreme.Declarations {
    public class DataType {
        public virtual string TypeName { get { return this._typeName; } }
        public readonly DataTypeName Type;

        public DataType(string typeName, DataTypeName type) {
            this._typeName = typeName;
            this.Type = type;
        }

        public virtual string Stringify() {
            return this.TypeName;
        }

        readonly string _typeName;
    }
}
