/*
 * Holds a separated name as a list of parts, so a.b.c becomes a, b and c. A null value or null
 * parts give a name with no list: Value is null, Count is 0 and IsNotEmpty is false, the same as
 * default(PartedString).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.Infrastructure {
    /// <summary>
    /// Dotted name kept as parts; the joined string is built from them on each read, so struct
    /// copies that share the parts agree on it.
    /// </summary>
    public struct PartedString: IComparable<PartedString> {
        private readonly char _separator;
        private readonly List<string> _parts;
        public readonly IReadOnlyList<string> Parts;
        public readonly bool IsNotEmpty;

        /// <summary>
        /// Always starts a new list from the source's parts plus newPart, so later changes never
        /// reach the source. IsNotEmpty becomes true even when the source had no parts.
        /// </summary>
        public PartedString(PartedString source, string newPart = null) {
            _separator = source._separator;
            _parts = new List<string>();
            if(source._parts != null) {
                _parts.AddRange(source._parts);
            }
            if(newPart != null) {
                _parts.Add(newPart);
            }
            Parts = _parts.AsReadOnly();
            IsNotEmpty = true;
        }

        public string Value => _parts == null ? null : string.Join(_separator.ToString(), _parts);

        public PartedString(string value, char separator = '.') : this(value?.Split(separator), separator) { }

        public PartedString(IEnumerable<string> parts, char separator = '.') {
            _separator = separator;
            if(parts == null) {
                _parts = null;
                Parts = null;
                IsNotEmpty = false;
                return;
            }
            _parts = parts.ToList();
            Parts = _parts.AsReadOnly();
            IsNotEmpty = true;
        }

        public int Count => _parts?.Count ?? 0;

        /// <summary>
        /// Joins the parts with a different separator: a.b with / gives a/b.
        /// </summary>
        public string GetValue(string separator) => string.Join(separator, _parts);

        public int CompareTo(PartedString other)
            => Value.CompareTo(other.Value);

        /// <summary>
        /// Insert and both setters change the list that every copy of this struct shares, and
        /// Parts, a read-only view of that list, shows the change too.
        /// </summary>
        public void Insert(int index, string part) {
            _parts.Insert(index, part);
        }

        public string this[int index] {
            get => _parts[index];
            set => _parts[index] = value;
        }

        public string LastPart {
            get => this[_parts.Count - 1];
            set => this[_parts.Count - 1] = value;
        }

        public override string ToString() {
            return Value;
        }

        public static implicit operator string(PartedString partedString) {
            return partedString.Value;
        }
    }

}
