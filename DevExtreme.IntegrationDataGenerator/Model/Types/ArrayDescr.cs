/*
 * Array type descriptor whose text form lists its item types inside angle brackets.
 */
using System.Linq;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.IntegrationDataGenerator.Model.Types {

    public class ArrayDescr : TypeDescr {

        public TypeDescr[] ItemTypes { get; set; }

        public ArrayDescr() : base("Array") {
        }

        /// <summary>
        /// Item types named "String" and "Number" give "Array&lt;String,Number&gt;"; when
        /// NoneOrNull reports no item types the result is just "Array".
        /// </summary>
        public override string Stringify() =>
            !ItemTypes.NoneOrNull()
                ? $"{Type}<{string.Join(",", ItemTypes.Select(t => t.Stringify()))}>"
                : Type;
    }
}
