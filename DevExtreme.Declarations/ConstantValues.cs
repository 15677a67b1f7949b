/*
 * Collects string constants for parameter names, prefixes, member keys and one title in one class,
 * so every user of a key shares one spelling of it.
 */
namespace DevExtreme.Declarations {
    public class ConstantValues
    {
        /// <summary>
        /// Ends in an underscore, as TYPE_PARAM_PREFIX does, so each of the two is written in front
        /// of a further name.
        /// </summary>
        public const string CUSTOM_PARAM_PREFIX = "custom_";

        public const string TYPE_PARAM_PREFIX = "type_";

        public const string HANDMADE_PARAM = "handmade";

        public const string ID_PARAM = "id";

        public const string KEEP_PARAM = "keepDescription";

        public const string NOT_USED_IN_THEME_PARAM = "notUsedInTheme";

        public const string INHERIT_ALL_PARAM = "inheritAll";

        public const string HIDE_PROPERTY_OF_PARAM = "hidePropertyOf";

        public const string PROPERTY_OF_PARAM = "propertyOf";

        public const string HIDE_DEFAULTS_PARAM = "hideDefaults";

        /// <summary>
        /// IS_DEPRECATED and DEPRECATED_PARAM are separate keys with different values, and neither
        /// one stands in for the other.
        /// </summary>
        public const string IS_DEPRECATED = "isDeprecated";

        public const string DEPRECATED_PARAM = "deprecated";

        public const string EVENTS_TITLE = "Events";

        public const string DOCID_MEMBER_PARAM = "docid";

        public const string NAME_MEMBER_PARAM = "name";

        public const string TYPE_MEMBER_PARAM = "type";

        public const string INHERITS_MEMBER_PARAM = "inherits";

        public const string INHERITS_TYPE_PARAM = "inheritsType";

        public const string HIDDEN_MEMBER_PARAM = "hidden";

        public const string PATH_PARAM = "path";

        public const string WIDGET_TREE = "widgettree";

        public const string READONLY = "readonly";
    }
}
