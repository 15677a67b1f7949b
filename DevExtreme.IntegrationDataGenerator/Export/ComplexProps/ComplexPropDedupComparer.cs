/*
 * Decides when two complex-option descriptors are structurally the same, so grouping can merge
 * them. Two descriptors match when their Name values are equal and their Props arrays match in
 * order. Two props match on Name, on their nested Props (checked recursively by the same rules)
 * and on their Types. Two types match on Type and AcceptableValues. Each hash mixes only the
 * fields its equality checks, so equal items always hash alike. Templates, PredefinedProps, Member
 * and owner links are not compared, so descriptors that differ only there count as duplicates.
 */
using System.Collections.Generic;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.IntegrationDataGenerator.Model;
using DevExtreme.IntegrationDataGenerator.Model.Types;

namespace DevExtreme.IntegrationDataGenerator.Export.ComplexProps {
    internal class ComplexPropDedupComparer : IEqualityComparer<ComplexPropDescr> {
        public static readonly IEqualityComparer<Prop> PropComparer = new PropEqualityComparer();

        public bool Equals(ComplexPropDescr x, ComplexPropDescr y) {
            return x.Name == y.Name && x.Props.EqualsSequence(y.Props, PropComparer);
        }

        public int GetHashCode(ComplexPropDescr obj) {
            return HashCode.Of(obj.Name)
                .AndEach(obj.Props, GetPropHashCode);
        }

        /// <summary>
        /// Recurses into nested props, so a whole prop tree is hashed; it must stay in step with
        /// AreEqualProps or grouping will split equal items.
        /// </summary>
        private static int GetPropHashCode(Prop prop) {
            var result = HashCode.Of(prop.Name);
            result = result.AndEach(prop.Props, GetPropHashCode);
            return result.AndEach(prop.Types, GetTypeHashCode);
        }

        private static bool AreEqualProps(Prop x, Prop y) {
            return
                   x.Name == y.Name
                && x.Props.EqualsSequence(y.Props, PropComparer)
                && x.Types.EqualsSequence(y.Types, TypeComparer);
        }

        public static readonly IEqualityComparer<TypeDescr> TypeComparer = new TypeEqualityComparer();

        private class TypeEqualityComparer : IEqualityComparer<TypeDescr> {
            public bool Equals(TypeDescr x, TypeDescr y) {
                return AreEqualTypes(x, y);
            }

            public int GetHashCode(TypeDescr obj) {
                return GetTypeHashCode(obj);
            }
        }

        private class PropEqualityComparer : IEqualityComparer<Prop> {
            public bool Equals(Prop x, Prop y) {
                return AreEqualProps(x, y);
            }

            public int GetHashCode(Prop obj) {
                return GetPropHashCode(obj);
            }
        }

        private static int GetTypeHashCode(TypeDescr typeDescr) {
            return HashCode.Of(typeDescr.Type)
                .AndEach<string>(typeDescr.AcceptableValues);
        }

        private static bool AreEqualTypes(TypeDescr x, TypeDescr y) {
            return
                   x.Type == y.Type
                && x.AcceptableValues.EqualsSequence(y.AcceptableValues);
        }
    }
}
