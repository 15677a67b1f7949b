using DevExtreme.Declarations;

namespace DevExtreme.Topics.Generator {
    static class DocumentationGeneratingHelpers {
        /// <summary>
        /// The id by which a member's topic names the topic it inherits from, as topics write ids
        /// in their "inherits" header; null when the parent is the member itself.
        /// </summary>
        public static string GetTopicRelativePath(HierarchicalMember member, HierarchicalMember parent) {
            return parent == member ? null : parent.GetFullName(".");
        }
    }
}
