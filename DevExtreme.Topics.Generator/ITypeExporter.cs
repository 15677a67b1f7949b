/*
 * Declares how declaration data becomes text: a type's name, an enum member's values and a
 * member's default value.
 */
using System.Collections.Generic;
using DevExtreme.Declarations;

namespace DevExtreme.Topics.Generator {
    public interface ITypeExporter {

        string GetTypeName(DataType dataType);

        IEnumerable<string> GetEnumValues(EnumMember enumMember);

        string GetDefaultValue(HierarchicalMember member);

    }

}
