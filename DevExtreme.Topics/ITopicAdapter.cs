/*
 * Contract for holding topic attributes and rendering them as text.
 */
using System.Collections.Generic;

namespace DevExtreme.Topics
{
    public interface ITopicAdapter
    {
        Dictionary<string, string> Attributes { get; set; }
        string GenerateText();
    }
}
