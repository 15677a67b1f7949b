/*
 * Converts topic attribute dictionaries between two key shapes: combined keys such as "param(e):
 * Object", and split pairs "param(e).type" plus "param(e).description". TopicParser splits keys
 * after parsing. TopicGenerator combines them before writing. Both methods build new dictionaries
 * and leave the input untouched.
 */
using System;
using System.Collections.Generic;

namespace DevExtreme.Topics
{
    public class AttributeTransformer
    {
        private const string typeAttrSuffix = ".type";
        private const string descriptionAttrSuffix = ".description";

        public Dictionary<string, string> TransformAfterParse(Dictionary<string, string> attributes)
        {
            return SplitCombinedAttributes(attributes);
        }
        
        public Dictionary<string, string> TransformBeforeGenerate(IDictionary<string, string> attributes)
        {
            return CombineTypeAndDescriptionAttributes(attributes);
        }

        /// <summary>
        /// Folds each "X.description" that has a matching "X.type" into one key "X: type" and keeps
        /// the description as its value. It appends " -readonly" when an "X.readonly" key exists.
        /// E.g. {"field(a).type": "String", "field(a).description": "Text", "field(a).readonly":
        /// ""} becomes {"field(a): String -readonly": "Text"}. A description without its type
        /// passes through unchanged, as does every other key.
        /// </summary>
        protected Dictionary<string, string> CombineTypeAndDescriptionAttributes(IDictionary<string, string> attributes)
        {
            var processedAttributes = new Dictionary<string, string>();
            var attrsToRemove = new List<string>();

            foreach (var attr in attributes)
            {
                if (attr.Key.EndsWith(descriptionAttrSuffix))
                {
                    var attrBaseName = attr.Key.Substring(0, attr.Key.LastIndexOf(descriptionAttrSuffix));
                    var typeAttr = attrBaseName + typeAttrSuffix;

                    if (attributes.ContainsKey(typeAttr))
                    {
                        var attrName = attrBaseName + ": " + attributes[typeAttr];

                        if (attributes.ContainsKey(attrBaseName + ".readonly"))
                        {
                            attrName += " -readonly";
                            attrsToRemove.Add(attrBaseName + ".readonly");
                        }

                        // Add throws if an earlier key already produced the same name.
                        processedAttributes.Add(attrName, attr.Value);
                        attrsToRemove.Add(typeAttr);
                        continue;
                    }
                }
                processedAttributes.Add(attr.Key, attr.Value);
            }
            // Type and readonly keys were copied in the loop like any other key, because they
            // don't end in ".description". They are deleted only now because one may be enumerated
            // before the description that claims it.
            foreach (var attrToRemove in attrsToRemove)
            {
                processedAttributes.Remove(attrToRemove);
            }

            return processedAttributes;
        }

        /// <summary>
        /// Turns each key containing a colon into "name.type", holding the trimmed text after the
        /// colon, and "name.description", holding the original value. E.g. "return: Object" gives
        /// "return.type" = "Object". The name part is not trimmed. Keys without a colon are copied
        /// as is, and Add throws if a produced key already exists.
        /// </summary>
        protected Dictionary<string, string> SplitCombinedAttributes(Dictionary<string, string> attributes)
        {
            var processedAttributes = new Dictionary<string, string>();
            foreach (var attr in attributes)
            {
                var parts = attr.Key.Split(':');
                if (parts.Length > 1)
                {
                    processedAttributes.Add(parts[0] + typeAttrSuffix, parts[1].Trim());
                    processedAttributes.Add(parts[0] + descriptionAttrSuffix, attr.Value);
                }
                else
                {
                    processedAttributes.Add(attr.Key, attr.Value);
                }
            }
            return processedAttributes;
        }
    }
}
