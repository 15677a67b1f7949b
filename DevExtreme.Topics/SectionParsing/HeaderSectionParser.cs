/*
 * Parses "name: value" lines. With an empty item delimiter, each line break starts an attribute,
 * names are kept as written, and values are trimmed.
 */
namespace DevExtreme.Topics.SectionParsing
{
    public class HeaderSectionParser : SectionParser
    {
        protected override string ProcessAttrName(string name) => name;

        protected override string ProcessAttrValue(string value) => value.Trim();

        protected override string AttrDelimiter => "";

        protected override string AttrNameDelimiter => ":";
    }
}
