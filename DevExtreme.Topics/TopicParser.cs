/*
 * Parses topic text into attributes. An optional leading "---" section without a "##### " start is
 * the header. A following "---" section that starts with "##### " holds the attributes. Whatever
 * remains is the full description. Each section goes to its SectionParser subclass, the results
 * are merged, and AttributeTransformer splits combined "name: type" keys, undoing TopicGenerator's
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure.Helpers;
using DevExtreme.Topics.SectionParsing;

namespace DevExtreme.Topics
{
    public class TopicParser : ITopicParser
    {
        HeaderSectionParser headerParser;
        MainSectionParser mainParser;

        public TopicParser()
        {
            headerParser = new HeaderSectionParser();
            mainParser = new MainSectionParser();
        }

        public Dictionary<string, string> GetAttributes(string topicText)
        {
            var (headerSection, attrSection, fullDescription) = ExtractSections(topicText);
            var attributes = headerParser.GetSectionAttrs(headerSection).Concat(mainParser.GetSectionAttrs(attrSection))
                .ToDictionary();

            // The description is stored untrimmed, and only when it has non-whitespace text.
            if (!string.IsNullOrEmpty(fullDescription.Trim()))
            {
                attributes[TopicAdapterConstants.FULL_DESCRIPTION_KEY] = fullDescription;
            }

            return new AttributeTransformer().TransformAfterParse(attributes);
        }

        /// <summary>
        /// Text with only an attributes section still works: the first check rejects it as a header
        /// and leaves the text alone, so the second GetSection finds the same section again.
        /// </summary>
        private (string headerSection, string attrSection, string fullDescription) ExtractSections(string rawText)
        {
            string headerSection = null;
            string attrSection = null;
            string fullDescription = rawText.TrimStart();

            var (section, remainder) = GetSection(fullDescription);
            
            if (section != null && IsHeaderSection(section))
            {
                headerSection = section;
                fullDescription = remainder;
            }

            (section, remainder) = GetSection(fullDescription);

            // A second header-like section is not parsed and stays in the description.
            if (section != null && !IsHeaderSection(section))
            {
                attrSection = section;
                fullDescription = remainder;
            }

            return (headerSection, attrSection, fullDescription);
        }

        /// <summary>
        /// Returns the text between the first two "---" when only whitespace precedes the first,
        /// plus what follows the second "---" minus one line break. E.g. "---\nid: x\n---\nBody"
        /// splits into "", "\nid: x\n" and "\nBody". The section is "id: x", and the remainder,
        /// Substring(0 + 7 + 6) with its break removed, is "Body".
        /// </summary>
        private (string section, string remainder) GetSection(string text)
        {
            var firstSectionParts = text.Split(new string[] { TopicAdapterConstants.HORIZONTAL_LINE }, StringSplitOptions.None);
            if (string.IsNullOrEmpty(firstSectionParts[0].Trim()) && firstSectionParts.Length > 2)
            {
                // Blocks with framework headings count as plain text, so the whole text is
                // returned as remainder.
                return Patches.IsApproachSection(firstSectionParts[1])
                    ? (section: null, remainder: text)
                    : (section: firstSectionParts[1].Trim(), remainder: TrimFirstLineBreak(text.Substring(firstSectionParts[0].Length + firstSectionParts[1].Length + 2 * TopicAdapterConstants.HORIZONTAL_LINE.Length)));
            }
            return (section: null, remainder: text);
        }

        private bool IsHeaderSection(string text)
        {
            // A section counts as a header unless its trimmed text opens with "##### ".
            return !text.Trim().StartsWith("##### ");
        }

        /// <summary>
        /// Removes one leading "\r\n", "\r" or "\n".
        /// </summary>
        private string TrimFirstLineBreak(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (text[0] == '\r')
                {
                    text = text.Substring(1);
                }
                if (text[0] == '\n')
                {
                    text = text.Substring(1);
                }
            }
            return text;
        }
    }
}
