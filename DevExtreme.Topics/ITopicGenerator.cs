/*
 * Contract for turning an attribute dictionary into topic text.
 */
using System.Collections.Generic;

namespace DevExtreme.Topics
{
    public interface ITopicGenerator
    {
        string GenerateTopic(IDictionary<string, string> attributes);
    }
}
