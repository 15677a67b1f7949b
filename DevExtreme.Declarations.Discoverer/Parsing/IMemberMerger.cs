/*
 * Declares a contract for merging one member's data into another.
 */
namespace DevExtreme.Declarations.Discoverer.Parsing
{
    public interface IMemberMerger
    {
        void MergeInto(Member target, Member source);
    }
}
