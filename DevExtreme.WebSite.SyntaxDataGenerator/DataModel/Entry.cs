/*
 * Holds one member's Angular, React and Vue names; IsEmpty is true when none of the three is set.
 */
namespace DevExtreme.WebSite.SyntaxDataGenerator.DataModel {
    public class Entry {
        public string Angular { get; set; }

        public string React { get; set; }

        public string Vue { get; set; }

        public bool IsEmpty => Angular == null && React == null && Vue == null;
    }
}
