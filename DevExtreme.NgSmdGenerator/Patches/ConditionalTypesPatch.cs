/*
 * Handles five special type names that TypeHelper.ParseCore records as bare names.
 * GetPrimitiveType recognizes a member reference to one of them, and AddImports turns each of
 * these names in a type list into an Import of the module that declares it. The element names
 * share one module path and the promise names share another.
 */
using System.Collections.Generic;
using DevExtreme.Declarations;
using DevExtreme.NgSmdGenerator.Model;

namespace DevExtreme.NgSmdGenerator.Patches {
    internal class ConditionalTypesPatch {
        private const string ELEMENT_IMPORT_PATH = @"core\element.d.ts";
        private const string PROMISE_IMPORT_PATH = @"core\utils\deferred.d.ts";

        private const string T_ELEMENT = "TElement";
        private const string T_PROMISE = "TPromise";
        private const string DX_ELEMENT = "DxElement";
        private const string DX_PROMISE = "DxPromise";
        private const string USER_DEFINED_ELEMENT = "UserDefinedElement";

        public static string GetPrimitiveType(DataType dataType) {
            // Anything other than a member reference, or a reference without a member, gives a
            // null name here and so a null result.
            var typeName = ((dataType as DataTypes.MemberRef)?.Member)?.InternalName;

            if(typeName == T_ELEMENT || typeName == T_PROMISE ||
                    typeName == DX_ELEMENT || typeName == DX_PROMISE || typeName == USER_DEFINED_ELEMENT) {

                return typeName;
            }

            return null;
        }

        public static void AddImports(IEnumerable<string> types, ICollection<Import> imports) {
            // Names outside the five are skipped, and a name listed twice is added twice unless
            // the target collection removes duplicates.
            foreach(var type in types) {
                switch(type) {
                    case T_ELEMENT:
                        imports.Add(new Import(T_ELEMENT, ELEMENT_IMPORT_PATH));
                        break;
                    case T_PROMISE:
                        imports.Add(new Import(T_PROMISE, PROMISE_IMPORT_PATH));
                        break;
                    case DX_ELEMENT:
                        imports.Add(new Import(DX_ELEMENT, ELEMENT_IMPORT_PATH));
                        break;
                    case USER_DEFINED_ELEMENT:
                        imports.Add(new Import(USER_DEFINED_ELEMENT, ELEMENT_IMPORT_PATH));
                        break;
                    case DX_PROMISE:
                        imports.Add(new Import(DX_PROMISE, PROMISE_IMPORT_PATH));
                        break;
                }
            }
        }
    }
}
