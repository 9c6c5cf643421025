namespace Zalmerio.CommandLine
{
    /// <summary>
    /// Define the error code
    /// </summary>
    public enum ParseArgumentsErrorCode
    {
        /// <summary>
        /// Defines the code format error: missing option name
        /// </summary>
        MissingOptionName,

        /// <summary>
        /// Defines the code format error: missing the option value (only in format --option:value)
        /// </summary>
        MissingOptionValue,

        /// <summary>
        /// Value error: missing mandatory option
        /// </summary>
        MissingMandatoryOption,

        /// <summary>
        /// Value error: invalid option
        /// </summary>
        InvalidOption,

        /// <summary>
        /// Value error: main option not permitted
        /// </summary>
        MainOptionNotAllowed,

        /// <summary>
        /// Value error: option does not require any value
        /// </summary>
        OptionDoesNotRequireAnyValue,

        /// <summary>
        /// Value error: option requires zero or one value
        /// </summary>
        OptionRequireZeroOrOneValue,

        /// <summary>
        /// Value error: option requires exactly one value
        /// </summary>
        OptionRequireExactlyOneValue,

        /// <summary>
        /// Value error: option requires one or more value
        /// </summary>
        OptionRequireOneOrMoreValue,

        /// <summary>
        /// Value error: option value is not valid
        /// </summary>
        InvalidValue
    }
}
