/*
 * Parses "##### name" heading lines, each followed by a value that runs to the next heading. Both
 * name and value are trimmed.
 */
namespace DevExtreme.Topics.SectionParsing
{
    public class MainSectionParser : SectionParser
    {
        protected override string ProcessAttrName(string name) => name.Trim();

        protected override string ProcessAttrValue(string value) => value.Trim();

        protected override string AttrDelimiter => "##### ";

        protected override string AttrNameDelimiter => "\n";
    }
}
