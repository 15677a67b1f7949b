/*
 * Names the free-text attribute key and the section separator line.
 */
namespace DevExtreme.Topics
{
    public class TopicAdapterConstants
    {
        public const string FULL_DESCRIPTION_KEY = "fullDescription";
        public const string HORIZONTAL_LINE = "---";
    }
}
