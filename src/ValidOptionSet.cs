/*
 * Keeps the declared options in declaration order, applies the case rules to names and allowed
 * values as they are added, finds options by their prefixed names and lays out the help for all of
 * them. ParseArguments owns one instance and passes it the same three case flags, so names folded
 * here match the keys the parser builds. Help is built in two passes over the options: the first
 * finds whether any option has a short name and how wide the widest header is, and the second
 * renders each option against that column.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Zalmerio.CommandLine
{
    /// <summary>
    /// Container of ValidOption classes
    /// </summary>
    internal class ValidOptionSet
    {
        /// <summary>
        /// Declaration order is kept; it is the order of the help lines and of the checks
        /// ParseArguments runs.
        /// </summary>
        private List<ValidOption> listValidOption;

        /// <summary>
        /// A false flag means names or values are upper-cased when added, matching how
        /// ParseArguments folds its input keys.
        /// </summary>
        private bool caseSensitiveOnShort;
        private bool caseSensitiveOnLong;
        private bool caseSensitiveOnValue;

        /// <summary>
        /// Initializes a new instance of the ValidOptionSet class.
        /// </summary>
        /// <param name="caseSensitiveShort">True if the comparison between a short name (such as '-o') using Add or string input is case sensitive</param>
        /// <param name="caseSensitiveLong">True if the comparison between a long name (such as '--option') using Add or string input is case sensitive</param>
        /// <param name="caseSensitiveValue">True if the comparison between a value using AddValidValues or string input is case sensitive</param>
        internal ValidOptionSet(
            bool caseSensitiveShort,
            bool caseSensitiveLong,
            bool caseSensitiveValue)
        {
            this.listValidOption = new List<ValidOption>();

            this.caseSensitiveOnShort = caseSensitiveShort;
            this.caseSensitiveOnLong = caseSensitiveLong;
            this.caseSensitiveOnValue = caseSensitiveValue;
        }

        /// <summary>
        /// Gets the number of valid options
        /// </summary>
        /// <value>Number of valid options</value>
        internal int Count
        { 
            get { return this.listValidOption.Count; }
        }

        /// <summary>
        /// Gets the list of the options
        /// </summary>
        /// <value>List of valid options</value>
        internal IEnumerable<ValidOption> OptionsList
        {
            get { return this.listValidOption; }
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
        /// <returns>The added option.</returns>
        internal ValidOption Add(string longName, string shortName, bool mandatoryOption, OptionValueType optionType, string valueHelpText, string helpText)
        {
            // The bare name is upper-cased before the constructor adds the '-' or '--' prefix. A
            // case-insensitive 'output' is therefore stored as '--OUTPUT', the same key
            // ParseArguments.AddLong builds from '--Output' or '--output'.
            string shortValue = shortName;

            if ((shortName != null) && !this.caseSensitiveOnShort)
            {
                shortValue = shortName.ToUpperInvariant();
            }

            string longValue = longName;

            if ((longName != null) && !this.caseSensitiveOnLong)
            {
                longValue = longName.ToUpperInvariant();
            }

            // Null names stay null; an empty long name with a null short name creates the main
            // option.
            var result = new ValidOption(longValue, shortValue, mandatoryOption, optionType, valueHelpText, helpText);

            // The search compares the prefixed names that the stored options hold.
            if ((this.SearchByShortName(result.ShortName) != null) || (this.SearchByLongName(result.LongName) != null))
            {
                throw new ParseArgumentsException("Already defined option.");
            }

            this.listValidOption.Add(result);

            return result;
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
        /// <param name="values">An enumerable of valid values</param>
        /// <param name="helpText">Text to be shown in help for the option help</param>
        internal ValidOption Add(string longName, string shortName, bool mandatoryOption, OptionValueType optionType, string valueHelpText, IEnumerable<string> values, string helpText)
        {
            ValidOption result = this.Add(longName, shortName, mandatoryOption, optionType, valueHelpText, helpText);

            // Only the stored list is upper-cased. Input values are later compared ignoring case,
            // so either form of input matches.
            if (!this.caseSensitiveOnValue)
            {
                List<string> upperCase = new List<string>();

                foreach(string value in values)
                {
                    upperCase.Add(value.ToUpperInvariant());
                }

                result.AddValidValues(upperCase);
            }
            else
            {
                result.AddValidValues(values);
            }

            return result;
        }

        /// <summary>
        /// Search options based on both long and short name. The method from short name to short name (and also from long name to long name, if case sensitive)
        /// or the given smallcase string is converted to uppercase.
        /// </summary>
        /// <param name="name">Option name</param>
        /// <param name="isLong">Output parameter. True if search with '--longname' format, false if search with '-shortname' format</param>
        /// <returns>Found option, or null</returns>
        internal ValidOption SearchByLongOrShortName(string name, out bool isLong)
        {
            // Long names are tried first, and isLong stays true only when that search matched. The
            // empty key used for free arguments matches the main option through its empty long
            // name.
            isLong = true;

            var result = this.SearchByLongName(name);

            if (result == null)
            {
                isLong = false;
                result = this.SearchByShortName(name);
            }

            return result;
        }

        /// <summary>
        /// Create a string containing help information of the valid option set
        /// </summary>
        /// <param name="maxColumns">Maximum number of column</param>
        /// <param name="addNote">Add note about option with possibility zero or one values</param>
        /// <returns>Help content</returns>
        internal string CreateHelpText(int maxColumns, bool addNote)
        {
            bool spaceForShortName = false;
            int columnDescription = 0;

            // If any option has a short name, every header reserves a short-name slot so that long
            // names align.
            foreach (var option in this.listValidOption)
            {
                if (!string.IsNullOrEmpty(option.ShortName))
                {
                    spaceForShortName = true;
                }
            }

            // The description column is the widest header. Headers of 12 and 18 characters give
            // 18, and 19 is passed to each option below.
            foreach (var option in this.listValidOption)
            {
                string head = option.CreateHelpHeader(spaceForShortName);
                columnDescription = Math.Max(columnDescription, head.Length);
            }

            bool hasOptionZeroOrMore = false;
            bool hasOptionZeroOrOne = false;
            bool hasOptionOneOrMore = false;

            // Detection reads the header text: after trimming, its last character is the '?', '*'
            // or '+' marker added by CreateHelpHeader. Anything else, such as the end of a name,
            // sets no flag.
            if (addNote)
            {
                foreach (ValidOption option in this.listValidOption)
                {
                    string head = option.CreateHelpHeader(spaceForShortName);

                    head = head.Trim();

                    char lastChar = head[head.Length - 1];

                    switch (lastChar)
                    {
                        case '+':
                            {
                                hasOptionOneOrMore = true;
                            }

                            break;

                        case '?':
                            {
                                hasOptionZeroOrOne = true;
                            }

                            break;

                        case '*':
                            {
                                hasOptionZeroOrMore = true;
                            }

                            break;
                    }
                }
            }

            var result = new StringBuilder();

            foreach (var option in this.listValidOption)
            {
                // Each option's block gets a line break after it, so the options appear one after
                // another in declaration order.
                result.AppendLine(option.CreateHelpText(spaceForShortName, columnDescription + 1, maxColumns));
            }

            if (addNote)
            {
                // The legend follows a blank line and lists only the markers that actually appear
                // in the headers.
                result.AppendLine();

                if (hasOptionZeroOrOne)
                {
                    result.AppendLine("? Accepted zero or one values");
                }

                if (hasOptionZeroOrMore)
                {
                    result.AppendLine("* Accepted zero or more values");
                }

                if (hasOptionOneOrMore)
                {
                    result.AppendLine("+ Accepted one or more values");
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Search for a option, using its short name (as '-o')
        /// </summary>
        /// <param name="shortName">Option short name</param>
        /// <returns>The option founded</returns>
        private ValidOption SearchByShortName(string shortName)
        {
            // Linear search; the first match in declaration order wins.
            foreach (var opt in this.listValidOption)
            {
                if (opt.CompareToShortName(shortName))
                {
                    return opt;
                }
            }

            return null;
        }

        /// <summary>
        /// Search for  a option, using its long name (as '--option')
        /// </summary>
        /// <param name="longName">Option long name</param>
        /// <returns>The option founded</returns>
        private ValidOption SearchByLongName(string longName)
        {
            foreach (var opt in this.listValidOption)
            {
                if (opt.CompareToLongName(longName))
                {
                    return opt;
                }
            }

            return null;
        }
    }
}
