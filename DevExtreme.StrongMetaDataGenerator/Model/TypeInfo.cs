/*
 * Immutable description of an option's type: a name plus complex, collection and enum flags. The
 * factories and Builder create instances, and Comparer gives equality over all four fields for use
 * in collections of types.
 */
using System.Collections.Generic;
using DevExtreme.Infrastructure;

namespace DevExtreme.StrongMetaDataGenerator.Model {
    public class TypeInfo {
        public readonly string Name;
        public readonly bool IsComplex;
        public readonly bool IsCollection;
        public readonly bool IsEnum;

        public TypeInfo(string name, bool isComplex, bool isCollection, bool isEnum = false) {
            Name = name;
            IsComplex = isComplex;
            IsCollection = isCollection;
            IsEnum = isEnum;
        }

        /// <summary>
        /// Each factory returns null for a null or empty name, so callers must allow for null.
        /// </summary>
        public static TypeInfo Primitive(string name, bool isCollection = false) {
            return string.IsNullOrEmpty(name) ? null : new TypeInfo(name, false, isCollection);
        }

        public static TypeInfo Complex(string name, bool isCollection = false) {
            return string.IsNullOrEmpty(name) ? null : new TypeInfo(name, true, isCollection);
        }

        public static TypeInfo Enum(string name, bool isCollection = false) {
            return string.IsNullOrEmpty(name) ? null : new TypeInfo(name, false, isCollection, true);
        }

        /// <summary>
        /// The hash combines the same four fields that Equals compares, so equal types hash alike.
        /// </summary>
        class TypeInfoComparer : IEqualityComparer<TypeInfo> {
            public bool Equals(TypeInfo x, TypeInfo y) {
                return x.Name == y.Name && x.IsCollection == y.IsCollection && x.IsComplex == y.IsComplex && x.IsEnum == y.IsEnum;
            }

            public int GetHashCode(TypeInfo obj) {
                return HashCode.Of(obj.Name)
                    .And(obj.IsComplex)
                    .And(obj.IsCollection)
                    .And(obj.IsEnum);
            }
        }

        /// <summary>
        /// Mutable counterpart for setting fields one by one; Build does no null check on Name.
        /// </summary>
        public class Builder {
            public string Name { get; set; }
            public bool IsComplex { get; set; }
            public bool IsCollection { get; set; }
            public bool IsEnum { get; set; }
            public TypeInfo Build() => new TypeInfo(Name, IsComplex, IsCollection, IsEnum);
        }

        public static IEqualityComparer<TypeInfo> Comparer = new TypeInfoComparer();
    }
}
