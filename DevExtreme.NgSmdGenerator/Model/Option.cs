/*
 * Holds the type data for one option: primitive and complex type names, the same for collection
 * items, a set of kind flags and the imports those types need. Because it derives from
 * OptionsOwner, an option can carry nested Options of its own.
 */
using System.Collections.Generic;
using DevExtreme.Declarations;

namespace DevExtreme.NgSmdGenerator.Model {
    internal class Option : OptionsOwner {
        public ICollection<string> PrimitiveTypes;
        public ICollection<string> ComplexTypes;
        public ICollection<string> ItemPrimitiveTypes;
        public ICollection<string> ItemComplexTypes;
        public ICollection<Import> TypeImports;
        public bool IsCollection;
        public bool IsDeprecated;
        public bool IsFunc;
        public bool IsEvent;
        public bool IsTemplate;
        public bool IsDataSource;
        public bool IsReadonly;
        public bool IsFilterExpr;
        public bool IsPromise;
        public bool IsChangeable;
        public string SingularName;

        public Option(HierarchicalMember member) : base(member) { }
    }
}
