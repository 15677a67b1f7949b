/*
 * Builds the per-framework tag, component and attribute names from a member's internal name by
 * combining prefix removal, capitalization and SyntaxHelper's dash conversion. Angular collection
 * and object names get the dxi- and dxo- prefixes, and Vue collection and object names get a Dx
 * prefix.
 */
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.WebSite.SyntaxDataGenerator {
    class NameBuilder {
        public static string MinifyName(string name)
            => name.RemovePrefix("dx");

        public static string AngularCollectionName(string name)
            => "dxi-" + SyntaxHelper.Dasherize(NameBuilder.MinifyName(name));

        public static string AngularComponentName(string name)
            => SyntaxHelper.Dasherize(name);

        public static string AngularObjectName(string name)
            => "dxo-" + SyntaxHelper.Dasherize(NameBuilder.MinifyName(name));

        public static string ReactCollectionName(string name)
            => name.UppercaseFirst();

        public static string ReactComponentName(string name)
            => NameBuilder.MinifyName(name).UppercaseFirst();

        public static string ReactObjectName(string name)
            => name.UppercaseFirst();

        public static string VueCollectionName(string name)
            => "Dx" + NameBuilder.MinifyName(name).UppercaseFirst();

        public static string VueComponentName(string name)
            => name.UppercaseFirst();

        public static string VueEventName(string name)
            => "@" + SyntaxHelper.Dasherize(name.RemovePrefix("on"));

        public static string VueObjectName(string name)
            => "Dx" + NameBuilder.MinifyName(name).UppercaseFirst();

        /// <summary>
        /// Null when dasherizing changes nothing: "width" gives null, while "showBorders" gives
        /// "show-borders".
        /// </summary>
        public static string VuePropertyName(string name) {
            var transformedValue = SyntaxHelper.Dasherize(name);

            return SyntaxHelper.GetSelector(name, transformedValue);
        }
    }
}
