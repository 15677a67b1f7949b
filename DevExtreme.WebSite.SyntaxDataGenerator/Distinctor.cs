/*
 * Classifies a declared member into an EntryKind by testing ordered rules, where the first match
 * wins, and Generator uses that kind to pick a naming scheme. Rule order matters: name-based rules
 * for data sources, templates, events and "Options" run before the type-based collection and
 * object checks, so moving a rule changes results. Members from the DevExpress.data namespace
 * yield Unknown, which makes Generator skip them and everything reached through them.
 */
using DevExtreme.Declarations;
using DevExtreme.IntegrationDataGenerator.Export;
using DevExtreme.IntegrationDataGenerator.Model.Types;
using System;
using System.Linq;
using static DevExtreme.Declarations.DataTypes;

namespace DevExtreme.WebSite.SyntaxDataGenerator {
    static class Distinctor {
        public static EntryKind GetEntryKind(HierarchicalMember member) {
            if(member.MemberType == MemberType.Widget && member.IsWrappable) {
                return EntryKind.Widget;
            }

            // Either the declared or the file namespace matching is enough; the null-conditional
            // makes a missing namespace count as no match.
            if(member.DeclaredNamespace?.Equals("DevExpress.data") == true ||
                member.FileNamespace?.Equals("DevExpress.data") == true) {
                return EntryKind.Unknown;
            }

            // Forced to Property before any type check, so these never become Object or Collection
            // even when their types would say so.
            if(member.InternalName.Equals("dataSource") || member.InternalName.Equals("data")) {
                return EntryKind.Property;
            }

            // A template-typed member stays a plain property even if it also accepts functions or
            // objects.
            if(member.ActualTypes?.Any(type => type.TypeName.Equals("template")) == true) {
                return EntryKind.Property;
            }

            var hasFunction = member.ActualTypes?.Any(type => type.Type == DataTypeName.Function || type.Type == DataTypeName.EventType) == true;

            // Needs both the "on" prefix and a function or event type; a non-function member
            // starting with "on" falls through to later rules.
            if(member.InternalName.StartsWith("on") && hasFunction) {
                return EntryKind.Event;
            }

            // Parentheses in the internal name mark a method; Generator produces no entry for
            // Function.
            if(member.InternalName.Contains("(") || member.InternalName.Contains(")")) {
                return EntryKind.Function;
            }

            if(member.InternalName.EndsWith("Options", StringComparison.OrdinalIgnoreCase)) {
                return EntryKind.Property; //take this member as a normal property
            }

            // An array of objects or member references becomes a collection, while an array of
            // primitives falls through.
            if(member.ActualTypes?.Any(IsArrayOfObjects) == true) {
                return EntryKind.Collection;
            }

            var hasObject = member.ActualTypes?.Any(type => type.Type == DataTypeName.Object) == true;

            // An object type alone is not enough here: the member must also have at least one
            // property.
            if(hasObject && member.GetAllProps(true).Count() != 0) {
                return EntryKind.Object;
            }

            // Fallback object check on the exported types, catching custom types that the rule
            // above missed.
            if(TypeExporter.GetTypes(member).Any(type => type.IsCustomType || type.Type.Equals("Object"))) {
                return EntryKind.Object;
            }

            return EntryKind.Property;
        }

        static bool IsArrayOfObjects(DataType type) {
            if(type is Declarations.DataTypes.Array arrayType) {
                return arrayType.ItemTypes.Any(i => i.Type == DataTypeName.Object || i.Type == DataTypeName.MemberRef);
            }
            return false;
        }
    }
}
