/*
 * Exception for documentation that cannot be parsed; the two-argument form names the target and
 * shows the value, or "<null>" when it is null.
 */
using System;

namespace DevExtreme.Declarations.Discoverer.Parsing
{
    public class MemberBuildException : Exception
    {
        private const string NULL = "<null>";

        public MemberBuildException(string message) : base(message) { }

        public MemberBuildException(string target, string value)
            : base("Unable to load " + target + " : '" + (value ?? NULL) + "'")
        { }
    }
}
