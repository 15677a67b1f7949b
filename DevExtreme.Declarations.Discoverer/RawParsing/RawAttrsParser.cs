/*
 * Turns a comment body into a MultiValueDictionary of "@tag value" attributes, and writes such a
 * dictionary back as comment lines. Parse first groups the body's lines into parts: a line
 * starting with '*' opens a new part, and any other line continues the previous one. It then reads
 * the tag and value from each part, renames certain tags, and adds the pairs in case-insensitive
 * key order. Serialize emits one "* @key value" line for each value of each key at the given
 * indent level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExtreme.Infrastructure;

namespace DevExtreme.Declarations.Discoverer.RawParsing
{
    public class RawAttrsParser
    {
        private const int TAB_SIZE = 4;

        public MultiValueDictionary Parse(string commentsBlock)
        {
            var attrsPairs = new List<(string key, string value)>();
            foreach (var attrText in GetCommentParts(commentsBlock))
            {
                var attr = ParseAttr(attrText);
                if (attr != null)
                {
                    var (key, value) = attr.Value;
                    // A null key means the tag is dropped.
                    key = RenameIfNeeded(key);
                    if (!string.IsNullOrEmpty(key))
                    {
                        attrsPairs.Add((key, value));
                    }
                }
            }

            var attrs = new MultiValueDictionary();
            // The sort makes the insertion order independent of tag order in the comment; OrderBy
            // is stable, so pairs with the same key keep their source order.
            foreach (var (key, value) in attrsPairs.OrderBy(e => e.key, StringComparer.OrdinalIgnoreCase))
            {
                attrs[key] = value;
            }

            return attrs;
        }

        public string Serialize(MultiValueDictionary attrs, int indentSize)
        {
            var sb = new StringBuilder();
            // The indent size counts levels, not spaces, e.g. 2 gives 8 spaces.
            var indent = new string(' ', indentSize * TAB_SIZE);
            foreach (var key in attrs.Keys)
            {
                foreach (var value in attrs.GetValues(key))
                {
                    sb.Append(indent + "* @" + key + " " + value + "\n");
                }
            }

            // Removes the trailing newline; an empty dictionary gives an empty string.
            if (sb.Length > 0)
                sb.Length -= 1;

            return sb.ToString();
        }

        private static string[] GetCommentParts(string commentBlock)
        {
            var commentParts = commentBlock.Split('\n');
            if (commentParts.Length == 0)
            {
                return null;
            }

            var commentsList = new List<string>();
            for (var i = 0; i < commentParts.Length; i++)
            {
                commentParts[i] = commentParts[i].Trim();
                if (string.IsNullOrEmpty(commentParts[i]))
                {
                    continue;
                }

                // The first non-empty line always opens a part even without a leading '*', which
                // covers a one-line body such as " @name x ".
                if (commentParts[i].StartsWith("*") || commentsList.Count == 0)
                {
                    // Drops every leading '*' and space, so " ** @type string" becomes "@type
                    // string".
                    commentsList.Add(commentParts[i].TrimStart('*', ' '));
                }
                else
                {
                    // A continuation line is joined to the previous part with CRLF, so multi-line
                    // values stay in one attribute.
                    commentsList[commentsList.Count - 1] += $"\r\n{commentParts[i].Trim()}";
                }
            }

            return commentsList.ToArray();
        }

        /// <summary>
        /// Text before the first '@' is ignored; a part without '@', or ending with it, yields no
        /// attribute.
        /// </summary>
        private static (string key, string value)? ParseAttr(string text)
        {
            var startAttrIndex = text.IndexOf('@');
            if (startAttrIndex == -1 || startAttrIndex == text.Length - 1)
            {
                return null;
            }

            // The tag name ends at the first space; with no space, the whole rest is the name and
            // the value is empty, e.g. "@hidden" gives ("hidden", "").
            var endNameIndex = text.IndexOf(' ', startAttrIndex);
            if (endNameIndex == -1)
            {
                return (
                    text.Substring(startAttrIndex + 1, text.Length - 1 - startAttrIndex).Trim(),
                    string.Empty
                );
            }

            // The name's substring includes the space, which Trim removes, e.g. "@type string"
            // gives ("type", "string").
            return (
                text.Substring(startAttrIndex + 1, endNameIndex - startAttrIndex).Trim(),
                text.Substring(endNameIndex + 1, text.Length - 1 - endNameIndex).Trim()
            );
        }

        private static string RenameIfNeeded(string name)
        {
            switch (name)
            {
                case "docid":
                    return null;
                case "name":
                    return "docid";
                case "publicName":
                    return "name";
                default:
                    return name;
            }
        }
    }
}
