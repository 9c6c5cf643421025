using System;
using System.Diagnostics.CodeAnalysis;

namespace Zalmerio.CommandLine
{
    /// <summary>
    /// Exception of ParseArguments
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "Non mi serve")]
    public class ParseArgumentsException : Exception
    {
        /// <summary>
        /// Constructor ParseArgumentsException
        /// </summary>
        /// <param name="message">Error message</param>
        public ParseArgumentsException(string message)
            : base(message)
        {
        }
    }
}
