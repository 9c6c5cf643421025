namespace Zalmerio.CommandLine
{
    /// <summary>
    /// Define the type of an option
    /// </summary>
    public enum OptionValueType
    {
        /// <summary>
        /// Option with no value, such as --option
        /// </summary>
        None,

        /// <summary>
        /// Option with zero or one free value, such as --option [value], where value can be every string
        /// </summary>
        ZeroOrOneFree,

        /// <summary>
        /// Option with one free value, such as --option value, where value can be every string
        /// </summary>
        OneFree,

        /// <summary>
        /// Option with zero or more free values, such as --option [val1,val2,...], where val can be every string
        /// </summary>
        ZeroOrMoreFree,

        /// <summary>
        /// Option with one or more free values, such as --option val1[,val2[,...]], where val can be every string
        /// </summary>
        MoreFree,

        /// <summary>
        /// Option with one value among a list of values
        /// </summary>
        OneOf,

        /// <summary>
        /// Option with one or more values among a list of values
        /// </summary>
        MoreOf
    }
}
