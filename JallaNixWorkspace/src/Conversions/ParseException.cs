using System;

namespace JallaNix.Workspace.Conversions
{
    /// <summary>
    /// This exception is used when parsing operations fail.
    /// </summary>
    public class ParseException : FormatException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="errorMessage">Exception message.</param>
        public ParseException(string errorMessage)
            : base(errorMessage)
        {
        }
    }
}
