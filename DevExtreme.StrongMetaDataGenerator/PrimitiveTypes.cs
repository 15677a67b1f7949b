/*
 * Maps each declaration data type to the primitive type name written into the strong metadata.
 * Several DOM element kinds and jQuery all become jquery, any number becomes double, the true and
 * false literals become bool, and undefined, null and void all become null.
 */
using System;
using DevExtreme.Declarations;

namespace DevExtreme.StrongMetaDataGenerator {
    class PrimitiveTypes {
        public const string NULL    = "null";
        public const string ANY     = "any";
        public const string BOOL    = "bool";
        public const string DATE    = "date";
        public const string DOUBLE  = "double";
        public const string GETTER  = "getter";
        public const string INT     = "int32";
        public const string JQUERY  = "jquery";
        public const string REGEX   = "RegExp";
        public const string STRING  = "string";
        public const string WINDOW  = "window";

        /// <summary>
        /// Reads only dataType.Type and ignores the rest of the declaration. For example, Number
        /// resolves to "double" and never to "int32", and a Union resolves to "any" whatever its
        /// members are.
        /// </summary>
        public static string Resolve(DataType dataType) {
            switch(dataType.Type) {
                case DataTypeName.String:
                    return STRING;
                case DataTypeName.Element:
                case DataTypeName.HTMLElement:
                case DataTypeName.SVGElement:
                case DataTypeName.SVGGElement:
                case DataTypeName.HTMLCanvasElement:
                case DataTypeName.jQuery:
                    return JQUERY;
                case DataTypeName.Window:
                    return WINDOW;
                case DataTypeName.Date:
                    return DATE;
                case DataTypeName.Number:
                    return DOUBLE;
                case DataTypeName.Boolean:
                case DataTypeName.True:
                case DataTypeName.False:
                    return BOOL;
                case DataTypeName.Getter:
                    return GETTER;
                case DataTypeName.RegExp:
                    return REGEX;
                // Composite, function-capable and object types, style and CSS objects among them,
                // carry no single primitive shape, so they are emitted as any.
                case DataTypeName.Style:
                case DataTypeName.CssObject:
                case DataTypeName.Union:
                case DataTypeName.Array:
                case DataTypeName.StringOrFunction:
                case DataTypeName.Object:
                case DataTypeName.Any:
                case DataTypeName.Promise:
                    return ANY;
                case DataTypeName.Undefined:
                case DataTypeName.Null:
                case DataTypeName.Void:
                    return NULL;
            }

            // Reached for any DataTypeName that no case above lists, so callers get a null
            // reference here rather than a type name and must handle that result.
            return null;
        }
    }
}
