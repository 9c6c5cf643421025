/*
 * Pairs an error code with its readable text; ValidOption.CheckValidValues and ParseArguments
 * create these, and ParseArguments joins the descriptions into its ErrorText.
 */
using System.Diagnostics.CodeAnalysis;

namespace Zalmerio.CommandLine
{
    /// <summary>
    /// ParseArgumentsError class
    /// </summary>
    internal class ParseArgumentsError
    {
        /// <summary>
        /// Constructor ParseArgumentsError
        /// </summary>
        /// <param name="code">Error code (numeric value)</param>
        /// <param name="description">Error description</param>
        internal ParseArgumentsError(ParseArgumentsErrorCode code, string description)
        {
            // Both values are fixed here; the private setters are not used anywhere else in this
            // class.
            this.Code = code;
            this.Description = description;
        }

        /// <summary>
        /// Gets or sets the Code member
        /// </summary>
        /// <value>The Code value</value>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Non a tutti serve")]
        internal ParseArgumentsErrorCode Code
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the Description member.
        /// </summary>
        /// <value>The Description value</value>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Non a tutti serve")]
        internal string Description
        {
            get;
            private set;
        }
    }
}
