/*
 * Widget-type member that carries a separate options member. GetAllProps lists that member's
 * nested members ahead of the widget's own. Construction sets MemberType to Widget without adding
 * the options member as nested.
 */
namespace DevExtreme.Declarations {
    public class WidgetMember: HierarchicalMember {
        public string[] Reexports;
        public HierarchicalMember OptionsMember { get; set; }
        public string OptionsTypeID { get; set; }

        public WidgetMember(HierarchicalMember optionsMember) : base() {
            this.OptionsMember = optionsMember;
            this.MemberType = MemberType.Widget;
        }
    }
}
