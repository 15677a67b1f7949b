/*
 * Pairs a HierarchicalMember with a list of path names and an optional file name; MemberPath can
 * be reassigned, while Member and FileName are readonly.
 */
using System.Collections.Generic;

namespace DevExtreme.Declarations.Discoverer.Parsing
{
    public struct ExtraMemberRegRecord
    {
        public readonly HierarchicalMember Member;
        public IReadOnlyList<string> MemberPath;
        public readonly string FileName;

        public ExtraMemberRegRecord(HierarchicalMember member, IReadOnlyList<string> memberPath, string fileName = null)
        {
            Member = member;
            MemberPath = memberPath;
            FileName = fileName;
        }
    }
}
