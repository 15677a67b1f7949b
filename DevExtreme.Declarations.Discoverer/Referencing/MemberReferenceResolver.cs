/*
 * Replaces DataTypes.Unknown placeholders in a member's Types and ReturnTypes with resolved types,
 * looking names up in a map of known members. ResolveReferences runs three passes in a fixed
 * order. First, "this" becomes a This reference to the owning widget. Second, a name found in the
 * map becomes a MemberRef. Third, a "<Name>" form whose inner name is in the map becomes a
 * GenericArgument. Each pass applies only to entries that are Unknown at that moment, and each
 * converter returns non-matching entries unchanged. ReplaceType carries a pass into nested arrays,
 * promises, inline object fields and function signatures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Declarations.Discoverer.Referencing
{
    public class MemberReferenceResolver
    {
        private readonly IReadOnlyDictionary<string, HierarchicalMember> _types;
        
        public MemberReferenceResolver(IReadOnlyDictionary<string, HierarchicalMember> types)
        {
            _types = types;
        }

        public void ResolveReferences(HierarchicalMember member)
        {
            // The "this" lookup starts from the member's owner, not from the member itself.
            ReplaceType<DataTypes.Unknown>(member.Types,
                d => ConvertToThis(d, member.Owner));

            // ReturnTypes may be null or empty; both cases skip the pass.
            if (member.ReturnTypes?.Any() == true)
            {
                ReplaceType<DataTypes.Unknown>(member.ReturnTypes,
                    d => ConvertToThis(d, member.Owner));
            }

            ReplaceType<DataTypes.Unknown>(member.Types, ConvertToMemberRef);

            if (member.ReturnTypes?.Any() == true)
            {
                ReplaceType<DataTypes.Unknown>(member.ReturnTypes, ConvertToMemberRef);
            }

            ReplaceType<DataTypes.Unknown>(member.Types, ConvertToGenericArgument);

            if (member.ReturnTypes?.Any() == true)
            {
                ReplaceType<DataTypes.Unknown>(member.ReturnTypes, ConvertToGenericArgument);
            }
        }

        /// <summary>
        /// Rewrites matching entries in place in the given list and recurses into the type lists
        /// nested inside non-matching entries; a null list is ignored.
        /// </summary>
        public static void ReplaceType<T>(IList<DataType> types, Func<DataType, DataType> converter)
        {
            if (types == null)
            {
                return;
            }

            for (var i = 0; i < types.Count; i++)
            {
                var resType = types[i];

                if (resType is T)
                {
                    types[i] = converter(resType);
                    // A replaced entry is not searched further, so types nested inside it are left
                    // as they are.
                    continue;
                }

                if (resType is DataTypes.Array arrayType)
                {
                    ReplaceType<T>(arrayType.ItemTypes, converter);
                }

                if (resType is DataTypes.Promise promiseType)
                {
                    ReplaceType<T>(promiseType.ItemTypes, converter);
                }

                if (resType is DataTypes.InlineObject inlineObjType)
                {
                    for (var objFieldI = 0; objFieldI < inlineObjType.Fields.Count; objFieldI++)
                    {
                        ReplaceType<T>(inlineObjType.Fields[objFieldI].Types, converter);
                    }
                }

                if (resType is DataTypes.Function funcType)
                {
                    ReplaceType<T>(funcType.ReturnTypes, converter);
                    foreach (var param in funcType.Params)
                    {
                        ReplaceType<T>(param.Types, converter);
                    }
                }
            }
        }

        private DataType ConvertToThis(DataType typeToResolve, HierarchicalMember member)
        {
            // Only the exact type name "this" is resolved; any other entry passes through for the
            // later passes.
            if (typeToResolve.TypeName != "this") return typeToResolve;
            var fullName = FindOwningWidget(member)?.GetFullName(".");
            try
            {
                return new DataTypes.This(_types[fullName]);
            }
            catch (KeyNotFoundException e)
            {
                // An owning widget missing from the map is logged as fatal and rethrown, which
                // stops resolution of this member.
                Log.Fatal(e, $@"Reference to an unknown type: {fullName}. Known types count: {_types.Count}. Try adding @docid tag to the type.");
                throw;
            }
        }

        /// <summary>
        /// Returns the nearest WidgetMember among the member and its owners; with no widget in the
        /// chain, it returns the topmost owner, e.g. a property of class C that has no owner
        /// resolves to C.
        /// </summary>
        private HierarchicalMember FindOwningWidget(HierarchicalMember member)
        {
            if (member == null)
                return member;
            if (  member is WidgetMember)
            {
                return member;
            }

            return FindOwningWidget(member.Owner) ?? member;
        }

        private DataType ConvertToMemberRef(DataType type)
        {
            // Only an exact full-name match becomes a MemberRef.
            if (!_types.ContainsKey(type.TypeName))
                return type;
           
            return new DataTypes.MemberRef(_types[type.TypeName]);
        }

        private DataType ConvertToGenericArgument(DataType typeToResolve)
        {
            // The pattern requires a non-empty name between the angle brackets, e.g. "<TKey>" is
            // looked up as "TKey"; an inner name not in the map leaves the entry Unknown.
            if (Regex.IsMatch(typeToResolve.TypeName, "^<.+>$"))
            {
                var name = typeToResolve.TypeName.Trim('<', '>');
                if (_types.ContainsKey(name))
                {
                    return new DataTypes.GenericArgument(_types[name]);
                }
            }

            return typeToResolve;
        }
    }
}
