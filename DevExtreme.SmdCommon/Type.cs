/*
 * Describes a value's type through kind flags and two collections of primitive and complex type
 * names, both starting as hash sets.
 */
using System.Collections.Generic;

namespace DevExtreme.SmdCommon {
    public class Type {
        public bool IsCollection;
        public bool IsFunc;
        public bool IsTemplate;
        public bool IsDataSource;
        public bool IsFilterExpr;
        public ICollection<string> PrimitiveTypes = new HashSet<string>();
        public ICollection<string> ComplexTypes = new HashSet<string>();
    }
}
