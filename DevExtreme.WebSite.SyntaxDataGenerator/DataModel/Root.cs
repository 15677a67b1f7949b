/*
 * Wraps the entries dictionary that Program serializes, keyed by each member's dotted full name.
 */
using System.Collections.Generic;

namespace DevExtreme.WebSite.SyntaxDataGenerator.DataModel {
    public class Root {
        public Dictionary<string, Entry> Entries = new Dictionary<string, Entry>();
    }
}
