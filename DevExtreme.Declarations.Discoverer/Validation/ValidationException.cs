/*
 * Exception whose message is the error text, a blank line, and then the related source text.
 */
using System;

namespace DevExtreme.Declarations.Discoverer.Validation {
    public class ValidationException : Exception {
        public ValidationException(string message, string sources) : base(message + Environment.NewLine + Environment.NewLine + sources) {

        }
    }
}
