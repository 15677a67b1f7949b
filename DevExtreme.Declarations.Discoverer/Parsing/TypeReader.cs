/*
 * Parses a type string such as "number | array<string|object> | bool" into DataType objects. The
 * reader keeps a cursor into the string. Each Read call takes the next segment up to a top-level
 * '|' and treats an angle-bracketed generic as a single segment, then maps the trimmed name to a
 * DataType. Array and promise generics are parsed recursively by new readers over their inner
 * text, with commas turned into separators. Once no separator remains, the cursor becomes -1 and
 * reading stops; nothing resets it, so each instance can be read through only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.Discoverer.Parsing
{
    public class TypeReader
    {
        private string _typeString;
        /// <summary>
        /// Cursor into _typeString. It starts at 0 and is set to -1 once the last segment has been
        /// consumed.
        /// </summary>
        private int _position;

        private const char SEPARATOR = '|';
        private const char OPEN_ANGLE_BRACKET = '<';
        private const char CLOSE_ANGLE_BRACKET = '>';

        /// <summary>
        /// False for a null or empty string, or once the cursor has reached -1. This ends the
        /// ReadAllTypes loop.
        /// </summary>
        private bool CanRead => !string.IsNullOrEmpty(_typeString) && _position >= 0;

        public TypeReader(string typeString)
        {
            _typeString = typeString;
        }

        /// <summary>
        /// Returns null only when nothing is left to read; otherwise it consumes exactly one
        /// segment.
        /// </summary>
        public DataType Read()
        {
            if (!CanRead)
                return null;

            string typeName = ReadTypeName();

            return ParseType(typeName);
        }

        /// <summary>
        /// Returns null for null or empty input rather than an empty array. The loop always runs at
        /// least once, so the list is never empty here.
        /// </summary>
        public DataType[] ReadAllTypes(bool skipVoid = false)
        {
            if (string.IsNullOrEmpty(_typeString))
            {
                return null;
            }

            var types = new List<DataType>();
            while (CanRead)
            {
                types.Add(Read());
            }

            // With skipVoid, a string made only of void types, such as "void", yields an empty
            // array instead of one Void entry.
            if (skipVoid && types.All(t => t.Type == DataTypeName.Void))
            {
                return Array.Empty<DataType>();
            }

            return types.ToArray();
        }

        /// <summary>
        /// Example "number | array&lt;string|object&gt; | bool": from 0, '|' at 7 comes first,
        /// giving "number ". From 8, '&lt;' at 14 comes first, so the generic reader returns "
        /// array&lt;string|object&gt;" (8..28), and the inner '|' is not treated as a separator.
        /// From 31, no match is found, so the rest, " bool", is taken.
        /// </summary>
        private string ReadTypeName()
        {
            (var position, var match) = GetClosestIndex(_typeString, _position, SEPARATOR, OPEN_ANGLE_BRACKET);

            string typeName;
            if (match == OPEN_ANGLE_BRACKET)
            {
                typeName = ReadGenericTypeName();
            }
            else if (position < 0)
            {
                typeName = _typeString[_position..];
            }
            else
            {
                typeName = _typeString[_position..position];
            }

            // Uses the untrimmed segment length, which is why trimming waits until the return. In
            // the example, 8 + 21 = 29 finds the '|' at 30, so the cursor moves to 31. When no '|'
            // follows, the cursor becomes -1.
            int positionAfterSeparator = _typeString.IndexOf(SEPARATOR, _position + typeName.Length);
            _position = positionAfterSeparator < 0 ? -1 : positionAfterSeparator + 1;

            return typeName.Trim();
        }

        /// <summary>
        /// Returns the text from the cursor through the '&gt;' that balances the first '&lt;'. For
        /// example, "array&lt;array&lt;number&gt;&gt;" goes from depth 1 to 2, back to 1, and then
        /// to 0 at the final '&gt;'.
        /// </summary>
        private string ReadGenericTypeName()
        {
            (int nextBracketIndex, char? match) = GetClosestIndex(_typeString, _position, OPEN_ANGLE_BRACKET, CLOSE_ANGLE_BRACKET);

            if (match == CLOSE_ANGLE_BRACKET)
            {
                throw new Exception("Unexpected '>' in generic type.");
            }

            // Counts the '<' found just above, so the loop scans from the character after it.
            int openBracketsCount = 1;
            while (openBracketsCount > 0)
            {
                char? closestBracket;
                (nextBracketIndex, closestBracket) = GetClosestIndex(_typeString, nextBracketIndex + 1, OPEN_ANGLE_BRACKET, CLOSE_ANGLE_BRACKET);

                // No closing bracket remains before the end of the string, so the generic is
                // unbalanced.
                if (nextBracketIndex == -1)
                {
                    throw new Exception("'>' expected in generic type.");
                }

                if (closestBracket == OPEN_ANGLE_BRACKET)
                {
                    openBracketsCount++;
                }

                if (closestBracket == CLOSE_ANGLE_BRACKET)
                {
                    openBracketsCount--;
                }
            }

            return _typeString[_position..(nextBracketIndex + 1)];
        }

        /// <summary>
        /// Returns the first index at or after startIndex holding any of the given characters,
        /// together with that character. If none is found, it returns (-1, null).
        /// </summary>
        private (int, char?) GetClosestIndex(string text, int startIndex, params char[] characters)
        {
            for (int i = startIndex; i < text.Length; i++)
            {
                if (characters.Contains(text[i]))
                {
                    return (i, text[i]);
                }
            }

            return (-1, default);
        }

        /// <summary>
        /// Checks run in order. Any name starting with "function" becomes a parameterless Function.
        /// A bare "array" or "promise" gets an Unknown("") element type.
        /// </summary>
        private DataType ParseType(string typeName)
        {
            typeName = typeName.Trim();

            if (typeName.StartsWith("function", StringComparison.OrdinalIgnoreCase))
            {
                return new DataTypes.Function();
            }

            if (typeName.EqualsIgnoreCase("array"))
            {
                return new DataTypes.Array(new DataTypes.Unknown(""));
            }

            // The greedy .* captures everything between the first '<' and the final '>', so
            // "array<array<number>>" captures "array<number>".
            Match arrayMatch = Regex.Match(typeName, @"^array<(?<type>.*)>$", RegexOptions.IgnoreCase);

            if (arrayMatch.Success)
            {
                // Commas become separators, so "array<number,string>" yields an array of Number
                // and String.
                var types = new TypeReader(arrayMatch.Groups["type"].Value.Replace(',', '|')).ReadAllTypes();
                return new DataTypes.Array(types);
            }

            if (typeName.EqualsIgnoreCase("promise"))
            {
                return new DataTypes.Promise(new DataTypes.Unknown(""));
            }

            Match promiseMatch = Regex.Match(typeName, @"^promise<(?<type>.*)>$", RegexOptions.IgnoreCase);

            if (promiseMatch.Success)
            {
                var types = new TypeReader(promiseMatch.Groups["type"].Value.Replace(',', '|')).ReadAllTypes();
                return new DataTypes.Promise(types);
            }

            switch (typeName.ToLower())
            {
                case "method":
                    return new DataTypes.Function();
                case "any":
                    return DataTypes.Any;
                case "boolean":
                case "bool":
                    return DataTypes.Boolean;
                case "void":
                    return DataTypes.Void;
                case "null":
                    return DataTypes.Null;
                case "undefined":
                    return DataTypes.Undefined;
                case "true":
                    return DataTypes.True;
                case "false":
                    return DataTypes.False;
                case "date":
                case "datetime":
                    return DataTypes.Date;
                case "number":
                case "numeric":
                case "integer":
                    return DataTypes.Number;
                case "object":
                    return DataTypes.Object;
                case "string":
                    return DataTypes.String;
                case "blob":
                    return DataTypes.Blob;
                case "xmlhttprequest":
                    return DataTypes.XMLHttpRequest;
                case "error":
                    return DataTypes.Error;
            }

            // Spaces and dots are removed so that forms like "jQuery.Event" or "Select expression"
            // match the compact names below.
            var cleanedTypeName = typeName?.Replace(" ", "").Replace(".", "");

            if (cleanedTypeName.EqualsIgnoreCase("eventType"))
            {
                return new DataTypes.EventType();
            }

            if (cleanedTypeName.EqualsIgnoreCase("classEventType"))
            {
                return new DataTypes.ClassEventType();
            }

            if (cleanedTypeName.EqualsIgnoreCase("Element"))
            {
                return DataTypes.Element;
            }

            if (cleanedTypeName.EqualsIgnoreCase("HTMLElement"))
            {
                return DataTypes.HTMLElement;
            }

            if (cleanedTypeName.EqualsIgnoreCase("SVGElement"))
            {
                return DataTypes.SvgElement;
            }

            if (cleanedTypeName.EqualsIgnoreCase("SVGGElement"))
            {
                return DataTypes.SvgGElement;
            }

            if (cleanedTypeName.EqualsIgnoreCase("HTMLCanvasElement"))
            {
                return DataTypes.HTMLCanvasElement;
            }

            if (cleanedTypeName.EqualsIgnoreCase("Window"))
            {
                return DataTypes.Window;
            }

            if (cleanedTypeName.EqualsIgnoreCase("RegExp"))
            {
                return DataTypes.RegExp;
            }

            if (cleanedTypeName.EqualsIgnoreCase("File"))
            {
                return DataTypes.File;
            }

            if (cleanedTypeName.EqualsIgnoreCase("jQuery"))
            {
                return DataTypes.JQuery;
            }

            if (cleanedTypeName.EqualsIgnoreCase("jQuery.Event".Replace(".", "")))
            {
                return DataTypes.JQueryEvent;
            }

            if (cleanedTypeName.EqualsIgnoreCase("getter"))
            {
                return DataTypes.Getter;
            }

            if (cleanedTypeName.EqualsIgnoreCase("Select expression".Replace(" ", "")))
            {
                return DataTypes.SelectExpression;
            }

            if (cleanedTypeName.EqualsIgnoreCase("Filter expression".Replace(" ", "")))
            {
                return DataTypes.FilterExpression;
            }

            if (cleanedTypeName.EqualsIgnoreCase("Sort expression".Replace(" ", "")))
            {
                return DataTypes.SortExpression;
            }

            if (cleanedTypeName.EqualsIgnoreCase("Group expression".Replace(" ", "")))
            {
                return DataTypes.GroupExpression;
            }

            // Unrecognised names are kept as Unknown with the trimmed original text, not the
            // cleaned form.
            return new DataTypes.Unknown(typeName);
        }
    }
}
