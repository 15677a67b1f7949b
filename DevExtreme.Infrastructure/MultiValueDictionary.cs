/*
 * Maps each string key to every value added under it, kept in order, while the single-value reads
 * return the most recent value. The indexer's setter appends rather than replaces, so setting d[k]
 * to a and then to b keeps both values, and d[k] reads b.
 */
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Infrastructure {
    public class MultiValueDictionary {
        private readonly Dictionary<string, List<string>> _values;

        public MultiValueDictionary() {
            _values = new Dictionary<string, List<string>>();
        }

        public IReadOnlyCollection<string> Keys => _values.Keys;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        /// <summary>
        /// Throws for a missing key. The returned view wraps the stored list, so it shows values
        /// added later.
        /// </summary>
        public IReadOnlyList<string> GetValues(string key) => _values[key].AsReadOnly();

        /// <summary>
        /// Returns null for a missing key.
        /// </summary>
        public string GetValueOrDefault(string key) {
            var values = _values.GetValueOrDefault(key);
            return values?.Last();
        }

        public Dictionary<string, string> ToDictionary()
            => _values.ToDictionary(v => v.Last());

        public string this[string key] {
            get => _values[key].Last();
            set => Add(key, value);
        }


        public void Add(string key, string value) {
            if(!_values.ContainsKey(key)) {
                _values[key] = new List<string>();
            }
            _values[key].Add(value);
        }

        public void AddRange(string key, IEnumerable<string> values) {
            if(!_values.ContainsKey(key)) {
                // A new key gets its own copy of the values. If no values are given, the list is
                // empty, and the single-value reads then throw for that key.
                _values[key] = new List<string>(values);
                return;
            }
            _values[key].AddRange(values);
        }
    }
}
