/*
 * Splits section text into name/value pairs using two subclass-supplied delimiters. An item
 * delimiter starts each attribute; it must follow a line break except at position 0. A name
 * delimiter ends the name. GetSectionAttrs finds the first item, then calls GetNextAttr
 * repeatedly, sharing one position that each call advances until it is -1.
 */
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Topics.SectionParsing
{
    public abstract class SectionParser
    {
        protected abstract string ProcessAttrName(string name);
        protected abstract string ProcessAttrValue(string value);
        /// <summary>
        /// Starts each attribute. An empty value makes every line break start one.
        /// </summary>
        protected abstract string AttrDelimiter { get; }
        protected abstract string AttrNameDelimiter { get; }
        
        public Dictionary<string, string> GetSectionAttrs(string sectionText)
        {
            if (string.IsNullOrEmpty(sectionText))
            {
                return new Dictionary<string, string>();
            }
            
            int currentPos = FindNextAttrDelimiter(sectionText, 0);
            // Only a non-empty delimiter can be missing, so the main parser yields nothing for
            // text without "##### ".
            if (currentPos == -1)
            {
                return new Dictionary<string, string>();
            }
            // Steps past the first delimiter, which is searched for without a line break; with an
            // empty delimiter this adds 0.
            currentPos += AttrDelimiter.Length;
            
            var result = new List<KeyValuePair<string, string>>();
            while (currentPos != -1)
            {
                var attr = GetNextAttr(sectionText, ref currentPos);
                // Drops pairs whose processed name is empty, such as a bare "##### " heading.
                if(!string.IsNullOrEmpty(attr.Key))
                {
                    result.Add(attr);
                }
            }

            return result.ToDictionary();
        }

        /// <summary>
        /// Reads one name and value from currentPos and moves currentPos to the next name, or to -1
        /// at the end. E.g. with the main parser and "##### a\nx\n##### b" at position 6, the name
        /// ends at the "\n" at 7, so the name is "a". The value runs from 8 to the "\n##### " at 9,
        /// so the value is "x". The position becomes 9 + 7 = 16, at "b".
        /// </summary>
        private KeyValuePair<string, string> GetNextAttr(string sectionText, ref int currentPos)
        {
            int nextNameDelimiter = FindNextAttrNameDelimiter(sectionText, currentPos);

            string attrName;
            string attrValue = "";

            if (nextNameDelimiter == -1)
            {
                // With no name delimiter left, the rest of the text is a name with an empty value,
                // and parsing stops.
                attrName = sectionText.Substring(currentPos);
                currentPos = -1;
            }
            else
            {
                attrName = sectionText.Substring(currentPos, nextNameDelimiter - currentPos);
                currentPos = nextNameDelimiter + AttrNameDelimiter.Length;

                int nextAttrDelimiter = FindNextAttrDelimiter(sectionText, currentPos);
                if (nextAttrDelimiter == -1)
                {
                    attrValue = sectionText.Substring(currentPos);
                    currentPos = -1;
                }
                else
                {
                    attrValue = sectionText.Substring(currentPos, nextAttrDelimiter - currentPos);
                    // currentPos is past a name delimiter and so is never 0 here, which picks the
                    // same line-break-prefixed delimiter searched for above.
                    currentPos = nextAttrDelimiter + GetAttrDelimiter(currentPos).Length;
                }
            }
            return new KeyValuePair<string, string>(ProcessAttrName(attrName), ProcessAttrValue(attrValue));
        }

        private int FindNextAttrDelimiter(string text, int currentPos)
        {
            // At position 0 the delimiter may open the text, so no preceding line break is
            // required.
            var delimiter = currentPos == 0 ? AttrDelimiter : "\n" + AttrDelimiter;
            // Reached only at position 0 with an empty delimiter: the first attribute starts at
            // the very beginning.
            if (delimiter == "")
            {
                return currentPos;
            }

            return FindNextDelimiter(text, currentPos, delimiter);            
        }

        private int FindNextDelimiter(string text, int currentPos, string delimiter)
        {
            return text.IndexOf(delimiter, currentPos);
        }

        private int FindNextAttrNameDelimiter(string text, int currentPos)
        {
            return FindNextDelimiter(text, currentPos, AttrNameDelimiter);            
        }

        private string GetAttrDelimiter(int currentPos) => currentPos == 0 ? AttrDelimiter : "\n" + AttrDelimiter;
    }
}
