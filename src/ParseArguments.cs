/*
 * Public entry point: callers declare options, call Parse with the argument array and then read
 * the values by option name. Parse runs four steps in order. ReadInput builds a dictionary from
 * keys such as '-o', '--OUT' or the empty key for free words to lists of values. CheckValidOptions
 * moves short-name entries onto long ones and checks them against the declared set, and the last
 * two steps build ResultText and ErrorText. The three case flags are shared with the
 * ValidOptionSet, so declared names, parsed keys and lookup names are all folded the same way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

namespace Zalmerio.CommandLine
{
    /// <summary>
    /// ParseArguments class, for parsing command line arguments
    /// </summary>
    public sealed class ParseArguments
    {
        // Retrieved input data
        private Dictionary<string, List<string>> inputArgs;

        // Valid option set
        private ValidOptionSet validOptions;

        // Error list
        private List<ParseArgumentsError> errors;

        /// <summary>
        /// A false flag makes short names, long names or values match regardless of case,
        /// implemented by upper-casing.
        /// </summary>
        private bool caseSensitiveOnShort;
        private bool caseSensitiveOnLong;
        private bool caseSensitiveOnValue;

        /// <summary>
        /// Initializes a new instance of the ParseArguments class.
        /// </summary>
        /// <param name="caseSensitiveShort">True if the comparison between a short name (such as '-o') using Add or string input is case sensitive</param>
        /// <param name="caseSensitiveLong">True if the comparison between a long name (such as '--option') using Add or string input is case sensitive</param>
        /// <param name="caseSensitiveValue">True if the comparison between a value using AddValidValues or string input is case sensitive</param>
        public ParseArguments(
            bool caseSensitiveShort,
            bool caseSensitiveLong,
            bool caseSensitiveValue)
        {
            this.errors = new List<ParseArgumentsError>();
            // Input keys are the prefixed option names, or the empty string for free arguments;
            // each maps to the values collected for it.
            this.inputArgs = new Dictionary<string, List<string>>();

            this.caseSensitiveOnShort = caseSensitiveShort;
            this.caseSensitiveOnLong = caseSensitiveLong;
            this.caseSensitiveOnValue = caseSensitiveValue;

            // The same flags are passed down, so names declared through AddOption are folded like
            // the input.
            this.validOptions = new ValidOptionSet(this.caseSensitiveOnShort, this.caseSensitiveOnLong, this.caseSensitiveOnValue);
        }

        /// <summary>
        /// Initializes a new instance of the ParseArguments class.
        /// </summary>
        public ParseArguments()
            : this(true, true, true)
        {
        }

        /// <summary>
        /// Gets the command line splitted
        /// </summary>
        /// <value>Command line splitted</value>
        public string ResultText
        {
            // Set by Parse; null until the first call.
            get;
            private set;
        }

        /// <summary>
        /// Gets the list of error during parsing
        /// </summary>
        /// <value>List of error during parsing</value>
        public string ErrorText
        {
            get;
            private set;
        }

        /// <summary>
        /// Add a valid option to the container. The method from long name to long name (and also from short name to short name, if case sensitive)
        /// or the given smallcase string is converted to uppercase.
        /// </summary>
        /// <param name="longName">Option long name (can be null)</param>
        /// <param name="shortName">Option short name (can be null)</param>
        /// <param name="mandatoryOption">True if the option is mandatory</param>
        /// <param name="optionType">Option type</param>
        /// <param name="valueHelpText">Text to be shown in help for the option value</param>
        /// <param name="helpText">Text to be shown in help for the option help</param>
        public void AddOption(string longName, string shortName, bool mandatoryOption, OptionValueType optionType, string valueHelpText, string helpText)
        {
            this.validOptions.Add(longName, shortName, mandatoryOption, optionType, valueHelpText, helpText);
        }

        /// <summary>
        /// Add a valid option to the container. The method from long name to long name (and also from short name to short name, if case sensitive)
        /// or the given smallcase string is converted to uppercase. The method from value to value or the given smallcase string is converted to uppercase,
        /// if case insensitive.
        /// </summary>
        /// <param name="longName">Option long name (can be null)</param>
        /// <param name="shortName">Option short name (can be null)</param>
        /// <param name="mandatoryOption">True if the option is mandatory</param>
        /// <param name="optionType">Option type</param>
        /// <param name="valueHelpText">Text to be shown in help for the option value</param>
        /// <param name="values">An eumerable</param>
        /// <param name="helpText">Text to be shown in help for the option help</param>
        public void AddOption(string longName, string shortName, bool mandatoryOption, OptionValueType optionType, string valueHelpText, IEnumerable<string> values, string helpText)
        {
            this.validOptions.Add(longName, shortName, mandatoryOption, optionType, valueHelpText, values, helpText);
        }

        /// <summary>
        /// Parse a command line.
        /// After the call you can get parsing results (ResultText property) and list of error, if any (ErrorText property)
        /// </summary>
        /// <param name="args">Command line arguments</param>
        /// <returns>True if the command line is corrently splitted</returns>
        public bool Parse(string[] args)
        {
            // Errors and parsed input from an earlier call are dropped before parsing.
            this.errors.Clear();
            this.inputArgs.Clear();
            this.ReadInput(args);
            // Order matters: validation needs the parsed dictionary and rewrites it by moving
            // short keys to long ones, ResultText is built from the rewritten dictionary, and
            // ErrorText needs the complete error list.
            this.CheckValidOptions();
            this.MakeResultText();
            this.MakeErrorText();
            // True only when neither the input format nor the validation produced an error.
            return this.errors.Count == 0;
        }

        /// <summary>
        /// Check if an option exists
        /// </summary>
        /// <param name="name">Option name</param>
        /// <returns>True if this option exists</returns>
        public bool Exists(string name)
        {
            // Also true for a flag given without values, because its key is stored with an empty
            // list.
            return !(this.GetValues(name) == null);
        }

        /// <summary>
        /// Gets the first value for a given option
        /// </summary>
        /// <param name="name">Option name</param>
        /// <returns>The first value</returns>
        /// <remarks>This method is a shortcut for GetValueByIndex(name, 0)</remarks>
        public string GetValue(string name)
        {
            return this.GetValueByIndex(name, 0);
        }

        /// <summary>
        /// Gets the number of values for a given option
        /// </summary>
        /// <param name="name">Option name</param>
        /// <returns>Value count</returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Non a tutti serve")]
        public int GetValueCount(string name)
        {
            var result = this.GetValues(name);

            if (result != null)
            {
                // Zero covers both an absent option and a flag given without values.
                return result.Count;
            }

            return 0;
        }

        /// <summary>
        /// Gets the value at a given index
        /// </summary>
        /// <param name="name">Option name</param>
        /// <param name="index">Value index</param>
        /// <returns>Value at a given index</returns>
        public string GetValueByIndex(string name, int index)
        {
            var result = this.GetValues(name);

            if (result == null)
            {
                return null;
            }

            // An out-of-range index returns null instead of throwing; asking for index 2 of a
            // two-value option gives null.
            if (index < 0 || index >= result.Count)
            {
                return null;
            }

            return result[index];
        }

        /// <summary>
        /// Create a string with help text
        /// </summary>
        /// <param name="maxColumns">Maximum number of column</param>
        /// <param name="addNote">Add note about option with possibility zero or one values</param>
        /// <returns>Text with help information about command line options</returns>
        public string CreateHelpText(int maxColumns, bool addNote)
        {
            return this.validOptions.CreateHelpText(maxColumns, addNote);
        }

        /// <summary>
        /// Gets all the values of the given option
        /// </summary>
        /// <param name="name">Option name</param>
        /// <returns>The list of values</returns>
        private List<string> GetValues(string name)
        {
            //// create a case insensitive search
            if (!string.IsNullOrEmpty(name))
            {
                // Folds the lookup name the way keys were folded on input, so GetValue("--output")
                // finds '--OUTPUT' when long names are case-insensitive. Upper-casing leaves the
                // prefix characters unchanged. After Parse, an option declared with both names is
                // stored only under its long name.
                if (name.StartsWith("--", StringComparison.Ordinal) || name.StartsWith("/", StringComparison.Ordinal))
                {
                    if (!this.caseSensitiveOnLong)
                    {
                        name = name.ToUpperInvariant();
                    }
                }
                else if (name.StartsWith("-", StringComparison.Ordinal))
                {
                    if (!this.caseSensitiveOnShort)
                    {
                        name = name.ToUpperInvariant();
                    }
                }
            }

            List<string> result;
            // A missing key leaves result null, which Exists and GetValueCount rely on; the empty
            // name returns the free arguments.
            this.inputArgs.TryGetValue(name, out result);
            return result;
        }

        /// <summary>
        /// Read input command line arguments
        /// </summary>
        /// <param name="args">Command line arguments</param>
        private void ReadInput(string[] args)
        {
            if (args == null)
            {
                // A null array adds no keys and no errors.
                return;
            }

            // currentOption remembers the last option seen, so the plain words that follow become
            // its values; words before any option are free arguments.
            string currentOption = null;
            bool useShort = false;

            foreach (string arg in args)
            {
                if (arg.StartsWith("-", StringComparison.Ordinal) || arg.StartsWith("/", StringComparison.Ordinal))
                {
                    // An argument starting with three dashes is not treated as an option; it falls
                    // through below and is stored as a value.
                    if (!arg.StartsWith("---", StringComparison.Ordinal))
                    {
                        int i;
                        int prefixLength = -1;

                        // Skips the run of leading '-' and '/' characters, leaving prefixLength at
                        // the first name character. '--out' gives 2, '/out' and '-v' give 1, and
                        // '-' or '//' give -1.
                        for (i = 1; i < arg.Length; i++)
                        {
                            if ((arg[i] != '-') && (arg[i] != '/'))
                            {
                                prefixLength = i;
                                break;
                            }
                        }

                        // Only a single leading '-' makes a short option; '/out' and '--out' are
                        // both long.
                        bool isShort = (prefixLength == 1) && (arg[0] == '-');

                        if (prefixLength == -1)
                        {
                            this.AddError(
                                ParseArgumentsErrorCode.MissingOptionName,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "'{0}' is not a valid argument",
                                    arg));

                            continue;
                        }

                        // Looks for '=' or ':' only after the prefix. A separator right at the
                        // prefix, as in '--=x', means the name is empty.
                        int equalityPos = arg.IndexOfAny(new char[] { '=', ':' }, prefixLength);
                        string value;

                        if (equalityPos == prefixLength)
                        {
                            this.AddError(
                                ParseArgumentsErrorCode.MissingOptionName,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "'{0}' is not a valid argument",
                                    arg));

                            continue;
                        }

                        // '--out=a.txt' gives name 'out' and value 'a.txt'. A trailing separator,
                        // as in '--out=', reports a missing value but still records the option
                        // with no values.
                        if (equalityPos > 0)
                        {
                            string optionName = arg.Substring(prefixLength, equalityPos - prefixLength);

                            if (equalityPos == arg.Length - 1)
                            {
                                this.AddError(
                                    ParseArgumentsErrorCode.MissingOptionValue,
                                    string.Format(
                                        CultureInfo.InvariantCulture,
                                        "'{0}' missing argument value",
                                        arg));

                                value = null;
                            }
                            else
                            {
                                value = arg.Substring(equalityPos + 1);
                            }

                            if (isShort)
                            {
                                // Every character of a short name becomes its own option, so
                                // '-ab=1' records '-a' and '-b', each with value '1'.
                                this.AddShort(optionName, value);
                                useShort = true;
                            }
                            else
                            {
                                this.AddLong(optionName, value);
                                useShort = false;
                            }

                            // Later plain words attach to this option: '-o a b' gives '-o' the
                            // values a and b.
                            currentOption = optionName;
                        }
                        else
                        {
                            string optionName = arg.Substring(prefixLength);
                            value = null;

                            if (isShort)
                            {
                                this.AddShort(optionName, value);
                                useShort = true;
                            }
                            else
                            {
                                this.AddLong(optionName, value);
                                useShort = false;
                            }

                            currentOption = optionName;
                        }

                        continue;
                    }
                }

                if (string.IsNullOrEmpty(currentOption))
                {
                    this.AddFree(arg);
                }
                else if (useShort)
                {
                    // Following words go to every letter of a grouped short option, as in '-ab x'.
                    this.AddShort(currentOption, arg);
                }
                else
                {
                    this.AddLong(currentOption, arg);
                }
            }
        }

        /// <summary>
        /// Add a new "short" option
        /// </summary>
        /// <param name="name">Option name (without '-')</param>
        /// <param name="value">Option value</param>
        private void AddShort(string name, string value)
        {
            // Upper-cases before splitting into letters, so '-v' and '-V' share a key when short
            // names are case-insensitive.
            string internalName = this.caseSensitiveOnShort ? name : name.ToUpperInvariant();

            foreach (char ch in internalName)
            {
                this.AddToInputArgs(string.Concat("-", ch.ToString()), value);
            }
        }

        /// <summary>
        /// Add a new "long" option
        /// </summary>
        /// <param name="name">Option name (without '--')</param>
        /// <param name="value">Option value</param>
        private void AddLong(string name, string value)
        {
            string internalName = this.caseSensitiveOnLong ? name : name.ToUpperInvariant();
            // The key matches the stored ValidOption.LongName, such as '--OUT' when long names are
            // case-insensitive.
            this.AddToInputArgs("--" + internalName, value);
        }

        /// <summary>
        /// Add a value without option
        /// </summary>
        /// <param name="value">Option value</param>
        private void AddFree(string value)
        {
            // Free arguments live under the empty key, which matches the main option's empty long
            // name.
            this.AddToInputArgs(string.Empty, value);
        }

        /// <summary>
        /// Add an option to the input arguments container
        /// </summary>
        /// <param name="key">Option name</param>
        /// <param name="value">Option value</param>
        private void AddToInputArgs(string key, string value)
        {
            List<string> values;

            // A repeated option appends to its existing list, so '--in a --in b' gives [a, b].
            if (!this.inputArgs.TryGetValue(key, out values))
            {
                values = new List<string>();
            }

            // A null value still creates the key with an empty list, which is how flags are
            // recorded. Values are split on commas with empty pieces dropped: 'a,,b' gives a and
            // b, and ',' gives none.
            if (value != null)
            {
                string[] splitted = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string valueSplitted in splitted)
                {
                    values.Add(valueSplitted);
                }
            }

            this.inputArgs[key] = values;
        }

        /// <summary>
        /// Add an error to the output result
        /// </summary>
        /// <param name="code">Error code</param>
        /// <param name="description">Error description</param>
        private void AddError(ParseArgumentsErrorCode code, string description)
        {
           this.errors.Add(new ParseArgumentsError(code, description));
        }

        /// <summary>
        /// Check if all the options are correct
        /// </summary>
        private void CheckValidOptions()
        {
            // With no declared options nothing is checked, so any input is accepted.
            if (this.validOptions.Count == 0)
            {
                return;
            }

            foreach (ValidOption option in this.validOptions.OptionsList)
            {
                // Moves values given by short name onto the long-name key before checking, so the
                // count includes both forms. '--out b -o a' ends with the '--out' entry holding
                // [b, a] and no '-o' key.
                if (!string.IsNullOrEmpty(option.ShortName)
                    && !string.IsNullOrEmpty(option.LongName)
                    && this.inputArgs.ContainsKey(option.ShortName))
                {
                    if (!this.inputArgs.ContainsKey(option.LongName))
                    {
                        this.inputArgs.Add(option.LongName, new List<string>());
                    }

                    this.inputArgs[option.LongName].AddRange(this.inputArgs[option.ShortName]);
                    this.inputArgs.Remove(option.ShortName);
                }

                // The key is the long name when there is one; for the main option it is the empty
                // string, which also selects the message below.
                string name = option.LongName == null ? option.ShortName : option.LongName;
                List<string> values;

                if (this.inputArgs.TryGetValue(name, out values))
                {
                    // Count and allowed-value errors come from the option itself, compared with
                    // the configured value case rule.
                    this.errors.AddRange(option.CheckValidValues(values, this.caseSensitiveOnValue));
                }
                else if (option.IsMandatory)
                {
                    if (name.Length == 0)
                    {
                        this.AddError(
                                ParseArgumentsErrorCode.MissingMandatoryOption,
                                "Missing main option");
                    }
                    else
                    {
                        this.AddError(
                            ParseArgumentsErrorCode.MissingMandatoryOption,
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "Missing '{0}' option",
                                option.DisplayedName));
                    }
                }
            }

            // The second pass finds input keys that match no declared option. The empty key
            // without a declared main option gets its own message.
            foreach (string option in this.inputArgs.Keys)
            {
                bool isLong;

                var validOption = this.validOptions.SearchByLongOrShortName(option, out isLong);

                if (validOption == null)
                {
                    if (option.Length == 0)
                    {
                        this.AddError(
                            ParseArgumentsErrorCode.MainOptionNotAllowed,
                            "Main option not allowed.");
                    }
                    else
                    {
                        this.AddError(
                            ParseArgumentsErrorCode.InvalidOption,
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "Invalid option '{0}'",
                                option));
                    }
                }
            }
        }

        /// <summary>
        /// Create a string of parsed input
        /// </summary>
        private void MakeResultText()
        {
            string result = string.Empty;

            // Entries follow the dictionary's enumeration order, with a blank line between
            // options.
            foreach (var item in this.inputArgs)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += Environment.NewLine + Environment.NewLine;
                }

                result += item.Key;

                // Values start at column 10: key '--OUT' (5 characters) gets 5 spaces, further
                // values go on their own lines indented 10, and keys of 10 or more characters get
                // one space. A key with no values is printed alone.
                if (item.Value.Count > 0)
                {
                    //// align values
                    for (int i = Math.Min(item.Key.Length, 9); i < 10; i++)
                    {
                        result += " ";
                    }

                    result += item.Value[0];

                    for (int i = 1; i < item.Value.Count; i++)
                    {
                        result += Environment.NewLine;
                        result += new string(' ', 10);
                        result += item.Value[i];
                    }
                }
            }

            this.ResultText = result;
        }

        /// <summary>
        /// Create a string of errors
        /// </summary>
        private void MakeErrorText()
        {
            // One description per line, in the order found: input-format errors from ReadInput
            // first, then validation errors. The text is empty when there are none.
            var result = new StringBuilder();

            // Unknown option or value
            if (this.errors != null && this.errors.Count > 0)
            {
                foreach (ParseArgumentsError error in this.errors)
                {
                    result.AppendLine(error.Description);
                }
            }

            this.ErrorText = result.ToString();
        }
    }
}
