/*
 * Turns a member tree into an array of Prop records, recursing into each member's visible property
 * children and gathering each prop's types, deprecation flag and fired event names. A prop counts
 * as subscribable when it fires events itself or when any nested prop is subscribable, so the flag
 * bubbles up from the leaves. Reserved-name checks run only when the props are not being exported
 * for a custom type.
 */
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.IntegrationDataGenerator.Infrastructure;
using DevExtreme.IntegrationDataGenerator.Model;

namespace DevExtreme.IntegrationDataGenerator.Export
{
    class PropsExporter
    {
        public static Prop[] FormatProps(IEnumerable<HierarchicalMember> propMembers, bool customTypeProps)
        {
            return propMembers
                .Select(member =>
                {
                    // Recursion runs before the Prop is built so that IsSubscribable can inspect
                    // the children's flags.
                    var props = FormatProps(GetProps(member), customTypeProps);
                    var prop = new Prop
                    {
                        Name = member.InternalName,
                        isDeprecated = member.IsDeprecated,
                        Types = TypeExporter.GetTypes(member)
                            .ToSerializableArray(d => d.Type),
                        Props = props,
                        IsSubscribable = member.ActualFiredEvents.NoneOrNull() == false || (props?.Any(o => o.IsSubscribable) == true),
                        FiredEvents = GetFiredEvents(member.ActualFiredEvents)
                    };

                    if (!customTypeProps)
                    {
                        Validator.ValidateReservedNames(prop, member);
                    }

                    return prop;
                })
                .ToSerializableArray(p => p.Name);
        }

        public static IEnumerable<HierarchicalMember> GetProps(HierarchicalMember member)
        {
            // Keeps only property members that are neither hidden nor listed in
            // Config.IgnoredOptions; all other member kinds are dropped.
            return member.GetAllProps(true)
                .Where(m => !Config.IgnoredOptions.Contains(m.InternalName))
                .Where(o => !o.IsHidden)
                .Where(o => o.MemberType == MemberType.Property);
        }

        public static string[] GetFiredEvents(IReadOnlyCollection<string> firedEvents)
        {
            // With no events, the result is null rather than an empty array.
            if (firedEvents.NoneOrNull())
            {
                return null;
            }

            // Only the segment after the last dot is kept, so "a.b.onShown" is reduced to
            // "onShown" before the prefix and casing helpers run.
            return firedEvents.Select(e => e.Split('.').Last().RemovePrefix("on").LowercaseFirst()).ToArray();
        }
    }
}
