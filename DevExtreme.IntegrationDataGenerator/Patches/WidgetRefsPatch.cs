/*
 * Rewrites self-references in a widget's options: every This type that points at the widget's
 * options member becomes a MemberRef to the widget itself. Each top-level option and the members
 * GetNestedMembersAndSelf yields for it is visited, and other types pass through unchanged.
 */
using System.Linq;
using DevExtreme.Declarations;
using DevExtreme.Declarations.Discoverer.Referencing;
using static DevExtreme.Declarations.DataTypes;

namespace DevExtreme.IntegrationDataGenerator.Patches {
    public class WidgetRefsPatch {
        public static void ReplaceRefsInOptions(WidgetMember widget) {
            foreach(var option in widget.OptionsMember.NestedMembers.SelectMany(m => m.GetNestedMembersAndSelf())) {
                MemberReferenceResolver.ReplaceType<This>(option.Types, typeToResolve =>
                    (typeToResolve as This)?.Member == widget.OptionsMember ? new MemberRef(widget) : typeToResolve
                );
                // Checking for true handles both a null and an empty ReturnTypes, which are then
                // skipped.
                if(option.ReturnTypes?.Any() == true) {
                    MemberReferenceResolver.ReplaceType<This>(option.ReturnTypes, typeToResolve =>
                        (typeToResolve as This)?.Member == widget.OptionsMember ? new MemberRef(widget) : typeToResolve
                    );
                }
            }
        }
    }
}
