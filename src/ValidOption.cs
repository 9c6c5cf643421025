/*
 * Holds one declared command-line option: its prefixed short and long names, whether it is
 * required, how many values it takes and, for list types, which values are allowed. ValidOptionSet
 * creates these and asks them for help lines. ParseArguments hands each one the values collected
 * under its key, and CheckValidValues returns the count and membership errors. A short name
 * becomes '-x' and a long name '--name' at construction, and comparisons and the parser's
 * dictionary keys use those prefixed forms. An option with no short name and an empty long name
 * stands for the free arguments given before any option.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Zalmerio.CommandLine
{
    /// <summary>
    /// Defines a valid option.
    /// </summary>
    internal class ValidOption
    {
        /// <summary>
        /// Selects both the value-count rule applied in CheckValidValues and the suffix marker
        /// written by CreateHelpHeader.
        /// </summary>
        private OptionValueType optionType;
        /// <summary>
        /// Description that CreateHelpText splits into words and wraps; it is split without a null
        /// check, so it must not be null when help is built.
        /// </summary>
        private string helpText;

        /// <summary>
        /// Placeholder shown after the names in the help header; for the main option it is also the
        /// whole displayed name.
        /// </summary>
        private string valueHelpText;

        /// <summary>
        /// Allowed values for OneOf and MoreOf; it starts empty and only grows through
        /// AddValidValues. When values are case-insensitive, ValidOptionSet stores them
        /// upper-cased.
        /// </summary>
        private List<string> validValues;

        /// <summary>
        /// Constructor of ValidOption
        /// </summary>
        /// <param name="longName">Long name of the option (also called special name)</param>
        /// <param name="shortName">Short name of the option (also called simple name)</param>
        /// <param name="mandatoryOption">True if the option is mandatory</param>
        /// <param name="optionType">Type of option</param>
        /// <param name="valueHelpText">Text to be displayed as help for the option value</param>
        /// <param name="helpText">Text to be displayed as help for the option</param>
        internal ValidOption(string longName, string shortName, bool mandatoryOption, OptionValueType optionType, string valueHelpText, string helpText)
        {
            // A short name must be exactly one character, and an empty string fails here too, so
            // later code only ever sees null or a single character.
            if (shortName != null && shortName.Length != 1)
            {
                throw new ParseArgumentsException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid short name '{0}'",
                        shortName));
            }

            if (!string.IsNullOrEmpty(shortName))
            {
                // The prefix is added once here, and all lookups and parser keys compare against
                // the prefixed form: 'o' becomes '-o'.
                this.ShortName = "-" + shortName;
            }
            else
            {
                // Only reached for null, because an empty short name was already rejected above.
                this.ShortName = shortName;
            }

            if (!string.IsNullOrEmpty(longName))
            {
                // Long names get two dashes: 'output' becomes '--output'.
                this.LongName = "--" + longName;
            }
            else
            {
                // An empty long name is kept empty rather than prefixed; that empty value marks
                // the main option in IsMainOption.
                this.LongName = longName;
            }

            this.IsMandatory = mandatoryOption;
            this.optionType = optionType;
            this.helpText = helpText;
            
            this.valueHelpText = valueHelpText;

            // Starts empty, so DisplayedAllowedValues and CheckValidValues also work when no list
            // was supplied.
            this.validValues = new List<string>();
        }

        /// <summary>
        /// Gets or sets the ShortName member
        /// </summary>
        /// <value>The ShortName value</value>
        internal string ShortName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the LongName member
        /// </summary>
        /// <value>The LongName value</value>
        internal string LongName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the IsMandatory member.
        /// True if this option is mandatory.
        /// </summary>
        /// <value>The IsMandatory value</value>
        internal bool IsMandatory
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name to be shown in the help
        /// </summary>
        /// <value>The name to be shown in the help</value>
        internal string DisplayedName
        {
            get
            {
                // The main option has no names to show, so its value placeholder stands in for it
                // in help and error messages.
                if (this.IsMainOption)
                {
                    return this.valueHelpText;
                }
                else if (this.LongName != null)
                {
                    if (string.IsNullOrEmpty(this.ShortName))
                    {
                        return this.LongName;
                    }
                    else
                    {
                        // Both names present gives, for example, '--output (-o)'.
                        return this.LongName + " (" + this.ShortName + ")";
                    }
                }
                else
                {
                    return this.ShortName;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the internal option is something different from -shortName or --LongName.
        /// </summary>
        /// <value>True if the internal option does not contains the '-' and '--' delimiter</value>
        private bool IsMainOption
        {
            get
            {
                // A null long name means the option has none, while an empty one is the marker
                // left by the constructor for the free-argument slot; both conditions together
                // identify the main option.
                return (this.ShortName == null)
                    && (this.LongName != null)
                    && (this.LongName.Length == 0);
            }
        }

        /// <summary>
        /// Gets the list of the allowed values formatted to be displayed in help
        /// </summary>
        /// <value>String with allowed option values</value>
        private string DisplayedAllowedValues
        {
            get
            {
                StringBuilder result = new StringBuilder();

                // Quotes each value, joins with commas and uses 'or' before the last one. Three
                // values a, b, c give 'a', 'b' or 'c'; two give 'a' or 'b'; one gives just 'a';
                // none gives an empty string.
                for (int i = 0; i < this.validValues.Count; i++)
                {
                    if (i > 0)
                    {
                        if (i < (this.validValues.Count - 1))
                        {
                            result.Append(", ");
                        }
                        else
                        {
                            result.Append(" or ");
                        }
                    }

                    result.AppendFormat("'{0}'", this.validValues[i]);
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// Add valid values
        /// </summary>
        /// <param name="values">An enumerabe of valid values (string)</param>
        internal void AddValidValues(IEnumerable<string> values)
        {
            // Appends to any values already present; duplicates are kept.
            this.validValues.AddRange(values);
        }

        /// <summary>
        /// Compare a internal option with a given short name
        /// </summary>
        /// <param name="shortName">The short name (such '-o')</param>
        /// <returns>True if the option and the short name are equal</returns>
        internal bool CompareToShortName(string shortName)
        {
            if ((this.ShortName == null) || (shortName == null))
            {
                return false;
            }

            // Ordinal, case-sensitive comparison. Case folding happens earlier, when both the
            // declared names and the parsed keys are upper-cased, so '-o' and '-O' match here only
            // when both were folded the same way.
            return string.Compare(this.ShortName, shortName, StringComparison.Ordinal) == 0;
        }

        /// <summary>
        /// Compare an internal option with a given long name
        /// </summary>
        /// <param name="longName">The long name (such '--output')</param>
        /// <returns>True if the option and the long name are equal</returns>
        internal bool CompareToLongName(string longName)
        {
            if ((this.LongName == null) || (longName == null))
            {
                return false;
            }

            // Same rule as for short names: exact ordinal match on the prefixed, already-folded
            // form, with null on either side never matching.
            return string.Compare(this.LongName, longName, StringComparison.Ordinal) == 0;
        }

        /// <summary>
        /// Check if the number of values and their valid are correct.
        /// </summary>
        /// <param name="inputValues">Values to check.</param>
        /// <param name="caseSensitive">True if the comparison to valid values is case sensitive</param>
        /// <returns>An enumerable of errors, an empty expression if inputValues is valid</returns>
        internal IEnumerable<ParseArgumentsError> CheckValidValues(IEnumerable<string> inputValues, bool caseSensitive)
        {
            var errors = new List<ParseArgumentsError>();
            var values = new List<string>();
            // Copies the input into a list so it can be counted and then enumerated again for the
            // membership check.
            values.AddRange(inputValues);
            bool checkValidValuesExistance = false;
            // Error texts read "Option '--x' ..." for named options and just "'FILE' ..." for the
            // main option.
            string ownerIdent = this.IsMainOption ? string.Empty : "Option ";

            // Only the count rule for the type is checked here. ZeroOrMoreFree has no case, so any
            // number of values passes for it.
            switch (this.optionType)
            {
                case OptionValueType.None:
                    if (values.Count > 0)
                    {
                        errors.Add(
                            new ParseArgumentsError(
                                ParseArgumentsErrorCode.OptionDoesNotRequireAnyValue,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "{0}'{1}' does not require any values",
                                    ownerIdent,
                                    this.DisplayedName)));
                    }

                    break;

                case OptionValueType.ZeroOrOneFree:
                    if (values.Count > 1)
                    {
                        errors.Add(
                            new ParseArgumentsError(
                                ParseArgumentsErrorCode.OptionRequireZeroOrOneValue,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "{0}'{1}' requires zero or one value",
                                    ownerIdent,
                                    this.DisplayedName)));
                    }

                    break;

                case OptionValueType.OneFree:
                    // For example, '--out a,b' yields two values, so it fails this rule.
                    if (values.Count != 1)
                    {
                        errors.Add(
                            new ParseArgumentsError(
                                ParseArgumentsErrorCode.OptionRequireExactlyOneValue,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "{0}'{1}' requires exactly one value",
                                    ownerIdent,
                                    this.DisplayedName)));
                    }

                    break;

                case OptionValueType.MoreFree:
                    if (values.Count == 0)
                    {
                        errors.Add(
                            new ParseArgumentsError(
                                ParseArgumentsErrorCode.OptionRequireOneOrMoreValue,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "{0}'{1}' requires one or more values",
                                    ownerIdent,
                                    this.DisplayedName)));
                    }

                    break;

                case OptionValueType.OneOf:
                    // The count error and the membership check are independent: two values for a
                    // OneOf option give one count error plus one error for each value not in the
                    // list.
                    if (values.Count != 1)
                    {
                        errors.Add(
                            new ParseArgumentsError(
                                ParseArgumentsErrorCode.OptionRequireExactlyOneValue,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "{0}'{1}' requires exactly one of the following values: {2}",
                                    ownerIdent,
                                    this.DisplayedName,
                                    this.DisplayedAllowedValues)));
                    }

                    checkValidValuesExistance = true;
                    break;

                case OptionValueType.MoreOf:
                    if (values.Count == 0)
                    {
                        errors.Add(
                            new ParseArgumentsError(
                                ParseArgumentsErrorCode.OptionRequireOneOrMoreValue,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "{0}'{1}' requires one or more of the following values: {2}",
                                    ownerIdent,
                                    this.DisplayedName,
                                    this.DisplayedAllowedValues)));
                    }

                    checkValidValuesExistance = true;
                    break;
            }

            // Membership is checked only for the list types OneOf and MoreOf; free types accept
            // any text.
            if (checkValidValuesExistance)
            {
                foreach (string value in values)
                {
                    // The parser does not upper-case input values. When values are
                    // case-insensitive, this ignore-case comparison is what lets 'red' match a
                    // stored 'RED'.
                    StringComparison stringComparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                    bool found = false;

                    foreach (string checkValue in this.validValues)
                    {
                        if (string.Compare(value, checkValue, stringComparison) == 0)
                        {
                            found = true;
                            break;
                        }
                    }

                    // Each unknown value adds its own error, so three bad values give three
                    // errors.
                    if (!found)
                    {
                        errors.Add(
                            new ParseArgumentsError(
                                ParseArgumentsErrorCode.InvalidValue,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "'{0}' is not a valid value for option '{1}'",
                                    value,
                                    this.DisplayedName)));
                    }
                }
            }

            // Empty when every rule holds; ParseArguments appends these errors to its own list.
            return errors;
        }

        /// <summary>
        /// Builds the left column of a help line: short name, long name, then the value placeholder
        /// with a marker ('?' for zero or one, '*' for zero or more, '+' for one or more). '-o',
        /// '--output', OneFree and 'FILE' give '-o --output FILE '. ValidOptionSet measures these
        /// headers to set the description column and reads the trailing marker for its note.
        /// </summary>
        internal string CreateHelpHeader(bool spaceForShortName)
        {
            StringBuilder result = new StringBuilder();

            if (spaceForShortName)
            {
                if (!string.IsNullOrEmpty(this.ShortName))
                {
                    result.AppendFormat("{0} ", this.ShortName);
                }
                else
                {
                    // Three spaces match the width of '-x ', so long names line up when only some
                    // options in the set have a short name.
                    result.Append("   ");
                }
            }

            if (!string.IsNullOrEmpty(this.LongName))
            {
                result.AppendFormat("{0} ", this.LongName);
            }

            switch (this.optionType)
            {
                case OptionValueType.ZeroOrOneFree:
                    result.Append(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "{0}? ",
                            this.valueHelpText));

                    break;

                case OptionValueType.OneFree:
                    result.Append(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "{0} ",
                            this.valueHelpText));

                    break;

                case OptionValueType.ZeroOrMoreFree:
                    result.Append(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "{0}* ",
                            this.valueHelpText));

                    break;

                case OptionValueType.MoreFree:
                    result.Append(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "{0}+ ",
                            this.valueHelpText));

                    break;

                case OptionValueType.OneOf:
                    result.Append(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "{0} ",
                            this.valueHelpText));

                    break;

                case OptionValueType.MoreOf:
                    result.Append(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "{0}+ ",
                            this.valueHelpText));

                    break;

                // A flag adds no placeholder, so its header ends after the names.
                case OptionValueType.None:
                    break;
            }

            return result.ToString();
        }

        /// <summary>
        /// Create a string containing help information of the option
        /// </summary>
        /// <returns>Help content</returns>
        internal string CreateHelpText(bool spaceForShortName, int columnDescription, int maxColumns)
        {
            // Produces the header padded to columnDescription, followed by the help text wrapped
            // at maxColumns, with continuation lines indented to the same column.
            var currentLine = new StringBuilder();
            var result = new StringBuilder();

            string head = this.CreateHelpHeader(spaceForShortName);

            if (this.IsMainOption)
            {
                // The main option's header starts with the three-space pad for a missing short
                // name; trimming puts its placeholder at the left margin.
                currentLine.Append(head.TrimStart());
            }
            else
            {
                currentLine.Append(head);
            }

            // Pads to the description column computed by ValidOptionSet, so every option's
            // description starts at the same column.
            while (currentLine.Length < columnDescription)
            {
                currentLine.Append(' ');
            }

            string[] words = this.helpText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string word in words)
            {
                // Wraps before a word that would push the line past maxColumns. With column 20 and
                // maxColumns 30, a line at 25 characters, the space and the word 'world' (5) give
                // 31, so the line is flushed and 'world' goes on a new line padded to column 20.
                if (currentLine.Length + 1 + word.Length > maxColumns)
                {
                    result.Append(currentLine.ToString());
                    result.Append(Environment.NewLine);

                    currentLine.Length = 0;

                    while (currentLine.Length < columnDescription)
                    {
                        currentLine.Append(' ');
                    }
                }

                // Every word, including the first one, gets a leading space, so descriptions start
                // one column after the padding.
                currentLine.Append(' ');
                currentLine.Append(word);
            }

            if (currentLine.Length > 0)
            {
                result.Append(currentLine.ToString());
            }

            if (this.IsMainOption)
            {
                // Adds a blank line after the main option's entry; the caller still appends its
                // own newline after each option.
                result.AppendLine();
            }

            return result.ToString();
        }
    }
}
