/*
 * Flattens a data type into the leaf types it is built from, so rules can look for Unknown at any
 * depth in one pass.
 */
using System.Collections.Generic;
using System.Linq;
using static DevExtreme.Declarations.DataTypes;

namespace DevExtreme.Declarations.IntegrityValidator {
    static class DataTypeHelper {
        public static IEnumerable<DataType> ExpandDataType(DataType dataType) {
            if(dataType is Array array) {
                foreach(var type in array.ItemTypes.SelectMany(t => ExpandDataType(t))) {
                    yield return type;
                }
            } else if(dataType is Promise promise) {
                foreach(var type in promise.ItemTypes.SelectMany(t => ExpandDataType(t))) {
                    yield return type;
                }
            } else if(dataType is Function func) {
                // A function yields its return types first, then the types of every parameter; the
                // function type itself is never yielded.
                foreach(var type in func.ReturnTypes.SelectMany(t => ExpandDataType(t))) {
                    yield return type;
                }
                foreach(var type in func.Params.SelectMany(p => p.Types.SelectMany(t => ExpandDataType(t)))) {
                    yield return type;
                }
            } else {
                // Anything that is not an array, promise or function counts as a leaf, so
                // Array<Promise<Unknown>> yields just Unknown.
                yield return dataType;
            }
        }
    }
}
