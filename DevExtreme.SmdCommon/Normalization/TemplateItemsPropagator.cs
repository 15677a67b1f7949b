/*
 * Works on a tree of HierarchicalMember declarations in which a widget's collection item type is a
 * separate root member. Propagate finds each item member and pairs it with the widget whose name
 * is the item name without the "Item" suffix. It then copies the item's nested members into the
 * items member of that widget's options, after rebuilding that items member's bases from the base
 * widgets' items props. DenormalizeCollectionItems instead removes the item members and uses
 * TypesEmbedder to inline their props into the members whose types referenced them.
 */
using System.Collections.Generic;
using System.Linq;

using DevExtreme.Declarations;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.SmdCommon.Normalization {
    public class TemplateItemsPropagator {
        /// <summary>
        /// An item member qualifies when the last member returned by GetBaseMembersAndSelf has one
        /// of these internal names.
        /// </summary>
        private static readonly IReadOnlyCollection<string> BaseItemMembers = new HashSet<string>() {
            "CollectionWidgetItem",
            "DataExpressionMixinItem"
        };
        
        /// <summary>
        /// Item members with these internal names are never treated as collection items, even when
        /// their base chain qualifies.
        /// </summary>
        private static readonly IReadOnlyCollection<string> IgnoredItemMembers = new HashSet<string>() {
            "dxButtonGroupItem",
            "dxContextMenuItem",
            "dxDataGridToolbarItem",
            "dxFileManagerContextMenuItem",
            "dxFileManagerToolbarItem",
            "dxGanttToolbarItem",
            "dxHtmlEditorToolbarItem",
            "dxMenuItem",
            "dxTreeListToolbarItem",
            "dxTreeViewItem",
        };

        public static void Propagate(IReadOnlyCollection<HierarchicalMember> rootMembers) {
            // ToArray runs the lazy discovery to the end, so every missing items member is created
            // before bases are fixed and template members are copied.
            Target[] targets = DiscoverTargets(rootMembers).ToArray();
            FixPropsBaseRefs(targets);
            PropagateTemplateItems(targets);
        }
        
        public static void DenormalizeCollectionItems(HierarchicalMemberCollection memberCollection) {
            IReadOnlyCollection<HierarchicalMember> collectionItemMembers = FindCollectionItems(memberCollection.RootMembers);
            
            var typesEmbedder = new TypesEmbedder();

            void removeSelfReferences() {
                foreach (var itemMember in collectionItemMembers) {
                    foreach (var itemProp in itemMember.GetAllProps()) {
                        // Drops references to the item from the prop's own types, and an array of
                        // the item becomes an array of Any.
                        TypesEmbedder.RemoveType(itemMember, itemProp);
                    }
                }
            }

            void removeFromOtherMembers() {
                // Members whose internal name is dataSource keep their references to item types.
                var launchTargets = memberCollection.AllMembers
                    .Where(m => m.InternalName != "dataSource");
                foreach (var target in launchTargets) {
                    foreach (var item in collectionItemMembers) {
                        typesEmbedder.Embed(item, target);
                    }
                }
            }
                
            // The items are taken out of the collection first, and their own props are then
            // cleaned by the separate removeSelfReferences pass.
            memberCollection.RemoveMembers(collectionItemMembers);

            removeSelfReferences();
            removeFromOtherMembers();
        }

        private static IReadOnlyCollection<HierarchicalMember> FindCollectionItems(IReadOnlyCollection<HierarchicalMember> rootMembers) {
            return rootMembers.Where(m => !IgnoredItemMembers.Contains(m.InternalName) && BaseItemMembers.Contains(m.GetBaseMembersAndSelf().Last().InternalName)).ToArray();
        }

        private static IEnumerable<Target> DiscoverTargets(IReadOnlyCollection<HierarchicalMember> rootMembers) {
            var collectionItemMembers = FindCollectionItems(rootMembers);

            foreach (HierarchicalMember itemMember in collectionItemMembers) {
                string widgetName = itemMember.Name.RemoveSuffix("Item");

                // Single throws unless exactly one root member has the derived name, so an item
                // named FooItem needs exactly one root member named Foo.
                HierarchicalMember widget = rootMembers.Single(m => m.Name == widgetName);
                var widgetMember = widget as WidgetMember;
                // An item whose matching root member is not a WidgetMember yields no target.
                if (widgetMember is null) continue;
                
                HierarchicalMember itemsMember = widgetMember.OptionsMember?.NestedMembers
                    .SingleOrDefault(m => m.Name.EqualsIgnoreCase("items"));
                // When the options have no items member (matched case-insensitively), one named
                // items is created so the template members have a destination.
                if (itemsMember is null) {
                    itemsMember = new HierarchicalMember { Name = "items", InternalName = "items" };
                    widgetMember.OptionsMember.AddNested(itemsMember);
                }

                yield return new Target(widget, itemMember, itemsMember);
            }
        }
        
        private static void FixPropsBaseRefs(Target[] targets) {
            foreach (var target in targets) {
                // Existing bases are cleared first, and ToArray takes a snapshot of them before
                // RemoveBase is called.
                foreach (HierarchicalMember baseMember in target.ItemsProp.BaseMembers.ToArray()) {
                    target.ItemsProp.RemoveBase(baseMember);
                }
                
                // Each base widget contributes its items prop, if it has one, so the items member
                // inherits along the same chain as the widget; SingleOrDefault throws if a base
                // has more than one such prop.
                foreach (HierarchicalMember baseMember in target.Widget.BaseMembers) {
                    HierarchicalMember prop = baseMember.GetAllProps().SingleOrDefault(p => p.Name.EqualsIgnoreCase("items"));
                    if (!(prop is null)) target.ItemsProp.AddBase(prop);
                }
            }
        }
        
        private static void PropagateTemplateItems(Target[] targets) {
            foreach (var target in targets) {
                foreach (HierarchicalMember prop in target.Template.NestedMembers) {
                    // Nested members are added as they are, without being checked against props
                    // the items member already has.
                    target.ItemsProp.AddNested(prop);
                }
            }
        }
        
        /// <summary>
        /// Groups a widget, its collection item member (used as the template) and the items member
        /// of the widget's options.
        /// </summary>
        private struct Target {
            public readonly HierarchicalMember Widget;
            public readonly HierarchicalMember Template;
            public readonly HierarchicalMember ItemsProp;

            public Target(HierarchicalMember widget, HierarchicalMember template, HierarchicalMember itemsProp) {
                Widget = widget;
                Template = template;
                ItemsProp = itemsProp;
            }
        }
    }
}
