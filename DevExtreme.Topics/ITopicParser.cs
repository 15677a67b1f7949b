/*
 * Contract for reading a topic's text into an attribute dictionary.
 */
using System.Collections.Generic;

namespace DevExtreme.Topics
{
    public interface ITopicParser
    {
        Dictionary<string, string> GetAttributes(string topicText);
    }
}
