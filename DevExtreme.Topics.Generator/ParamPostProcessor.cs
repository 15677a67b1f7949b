/*
 * Lazily builds a map from the attribute names "acceptValues" and "type" to a formatter that pads
 * "|" separators with spaces; callers pick a processor by attribute name.
 */
using System.Collections.Generic;

namespace DevExtreme.Topics.Generator {
    public class ParamPostProcessor {

        private Dictionary<string, ParameterProcessor> _processors;

        public Dictionary<string, ParameterProcessor> Processors {
            get {
                if(_processors == null) {
                    _processors = new Dictionary<string, ParameterProcessor>();
                    _processors.Add("acceptValues", new ParameterProcessor(AddItemSpaces));
                    _processors.Add("type", new ParameterProcessor(AddItemSpaces));
                }
                return _processors;
            }
        }

        public delegate string ParameterProcessor(string paramValue);

        /// <summary>
        /// For example, "string|number" becomes "string | number"; a value with no "|" is returned
        /// unchanged.
        /// </summary>
        private string AddItemSpaces(string value) {
            if(!value.Contains('|')) {
                return value;
            }
            return value.Replace("|", " | ");
        }
    }
}
