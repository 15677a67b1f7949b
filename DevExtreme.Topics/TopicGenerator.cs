/*
 * Renders an attribute dictionary as topic text. Combined keys are rebuilt first. Keys are then
 * sorted into a header section, a "##### " attributes section and the full description, emitted in
 * that order. Each section is bracketed by "---" lines and omitted when empty. Patches rewrites
 * option type names in header values, attribute keys and attribute values, but not in the
 * description. TopicParser reads this layout back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DevExtreme.Topics
{
    public class TopicGenerator : ITopicGenerator
    {
        public string GenerateTopic(IDictionary<string, string> rawAttributes)
        {
            var headerSectionAttrs = new Dictionary<string, string>();
            var generalSectionAttrs = new Dictionary<string, string>();
            var fullDescription = string.Empty;

            // Turns ".type"/".description" pairs back into "name: type" keys before the keys are
            // sorted into sections.
            var attributes = new AttributeTransformer().TransformBeforeGenerate(rawAttributes);

            foreach (var key in attributes.Keys)
            {
                if (key == TopicAdapterConstants.FULL_DESCRIPTION_KEY)
                {
                    // The description is appended last, verbatim.
                    fullDescription = attributes[key];
                }
                else if (headerSectionAttributes.Contains(key))
                {
                    headerSectionAttrs.Add(key, attributes[key]);
                }
                else
                {
                    generalSectionAttrs.Add(key, attributes[key]);
                }
            }

            var topicText = new StringBuilder();
            topicText.Append(GenerateHeaderSection(headerSectionAttrs));
            topicText.Append(GenerateAttributesSection(generalSectionAttrs));
            topicText.Append(fullDescription);

            return topicText.ToString();
        }

        /// <summary>
        /// E.g. {"id": "dxButtonOptions", "module": "ui/button"} yields the lines "---", "id:
        /// dxButton.Options", "module: ui/button" and "---".
        /// </summary>
        private string GenerateHeaderSection(Dictionary<string, string> attributes)
        {
            if (attributes.Count() == 0)
            {
                return string.Empty;
            }

            var headerSourceText = new StringBuilder();
            headerSourceText.AppendLine(TopicAdapterConstants.HORIZONTAL_LINE);

            foreach (var attribute in attributes)
            {
                var value = Patches.IdLikeAttrs.Contains(attribute.Key)
                    ? Patches.ConvertOptionsNameToOldConvention(attribute.Value)
                    : Patches.ConvertOptionsTypesRefs(attribute.Value);

                headerSourceText.AppendLine(attribute.Key + ": " + value);
            }

            headerSourceText.AppendLine(TopicAdapterConstants.HORIZONTAL_LINE);
            return headerSourceText.ToString();
        }

        /// <summary>
        /// Each attribute becomes a "##### key" line, a value line when the value is non-empty, and
        /// a blank line. E.g. {"return: dxButtonOptions": "The options."} yields "---", "#####
        /// return: dxButton_Options", "The options.", "" and "---".
        /// </summary>
        private string GenerateAttributesSection(Dictionary<string, string> attributes)
        {
            if (attributes.Count() == 0)
            {
                return string.Empty;
            }

            var attrSourceText = new StringBuilder();
            attrSourceText.AppendLine(TopicAdapterConstants.HORIZONTAL_LINE);
            foreach (var attribute in attributes)
            {
                attrSourceText.AppendLine("##### " + Patches.ConvertOptionsTypesRefsInAttrKey(attribute.Key));
                if (!string.IsNullOrEmpty(attribute.Value))
                {
                    attrSourceText.AppendLine(Patches.ConvertOptionsTypesRefs(attribute.Value));
                }
                attrSourceText.AppendLine();
            }
            attrSourceText.AppendLine(TopicAdapterConstants.HORIZONTAL_LINE);

            return attrSourceText.ToString();

        }

        /// <summary>
        /// Keys written as "key: value" header lines. Every other key except fullDescription goes
        /// to the attributes section.
        /// </summary>
        private static string[] headerSectionAttributes = new string[]
        {
            "id",
            "type",
            "inherits",
            "inheritAll",
            "module",
            "export",
            "hidden",
            "default",
            "acceptValues",
            "firedEvents",
            "dep",
            "inlineType",
            "const",
            "hideDefaults",
            "inheritsType",
            "deprecated",
            "notUsedInTheme",
            "override"
        };
    }
}
