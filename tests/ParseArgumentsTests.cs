/*
 * Exercises ParseArguments with xUnit through its public members. Each test builds its own parser,
 * declares options with AddOption, then calls Parse before reading the outcome through ErrorText,
 * ResultText, Exists, GetValue and the other lookups, or through CreateHelpText. Expected
 * multi-line texts are joined with Environment.NewLine so they compare equal on any platform.
 */
using System;
using System.Linq;
using Xunit;
using Zalmerio.CommandLine;

namespace Zalmerio.CommandLine.Tests
{
    /// <summary>
    /// Tests of the public surface of ParseArguments, one for each job
    /// </summary>
    public class ParseArgumentsTests
    {
        /// <summary>
        /// The error, result and help texts are compared line by line, so the expected strings are
        /// built with the same line separator.
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        [Fact]
        public void AddOptionDeclaresOptionsAndRefusesBadOrReusedNames()
        {
            var parser = new ParseArguments();
            parser.AddOption("output", "o", false, OptionValueType.OneFree, "PATH", "Output");
            parser.AddOption("color", null, false, OptionValueType.OneOf, "COLOR", new[] { "red", "blue" }, "Color");

            // A two-character short name is refused, and the empty short name on the next line is
            // refused too, while a null short name is accepted.
            Assert.Throws<ParseArgumentsException>(() => parser.AddOption("long", "ab", false, OptionValueType.None, string.Empty, "Bad"));
            Assert.Throws<ParseArgumentsException>(() => parser.AddOption("long", string.Empty, false, OptionValueType.None, string.Empty, "Bad"));
            // Reusing a long name or a short name already declared throws, even when the other
            // name is new.
            Assert.Throws<ParseArgumentsException>(() => parser.AddOption("output", "x", false, OptionValueType.None, string.Empty, "Again"));
            Assert.Throws<ParseArgumentsException>(() => parser.AddOption("other", "o", false, OptionValueType.None, string.Empty, "Again"));

            Assert.True(parser.Parse(new[] { "-o", "x", "--color", "red" }));
            // "green" is not among the OneOf values declared for --color, so Parse returns false.
            Assert.False(parser.Parse(new[] { "--color", "green" }));
            Assert.False(parser.Parse(new[] { "-x" }));
        }

        [Fact]
        public void ParseReadsEveryArgumentForm()
        {
            var parser = new ParseArguments();
            parser.AddOption(string.Empty, null, true, OptionValueType.MoreFree, "FILE", "Files");
            parser.AddOption("output", "o", false, OptionValueType.MoreFree, "PATH", "Output");
            parser.AddOption(null, "v", false, OptionValueType.None, string.Empty, "Verbose");
            parser.AddOption(null, "l", false, OptionValueType.None, string.Empty, "List");
            parser.AddOption("name", null, false, OptionValueType.MoreFree, "NAME", "Name");

            // Leading free words "a" and "b" go to the main option, the one with an empty long
            // name. "-vl" sets both -v and -l. --name takes values after a space, after a slash
            // form, after '=', and as "c,,d", which splits on commas and drops the empty piece.
            // The trailing "e" also lands in --name, after that option's values.
            Assert.True(parser.Parse(new[] { "a", "b", "-o", "x", "-vl", "--name", "n1", "/name", "n2", "--name=n3", "-o:y", "--name", "c,,d", "e" }));

            Assert.Equal(new[] { "a", "b" }, Values(parser, string.Empty));
            // Values given with -o and -o:y are read back under the long key --output.
            Assert.Equal(new[] { "x", "y" }, Values(parser, "--output"));
            Assert.Equal(new[] { "n1", "n2", "n3", "c", "d", "e" }, Values(parser, "--name"));
            Assert.True(parser.Exists("-v") && parser.Exists("-l"));
        }

        [Fact]
        public void ParseReportsEachValidationAndFormatError()
        {
            var parser = new ParseArguments();
            parser.AddOption(null, "v", false, OptionValueType.None, string.Empty, "Verbose");
            parser.AddOption(null, "q", true, OptionValueType.None, string.Empty, "Quiet");
            parser.AddOption("zo", null, false, OptionValueType.ZeroOrOneFree, "V", "Zero or one");
            parser.AddOption("zm", null, false, OptionValueType.ZeroOrMoreFree, "V", "Zero or more");
            parser.AddOption("one", null, false, OptionValueType.OneFree, "V", "One");
            parser.AddOption("more", null, false, OptionValueType.MoreFree, "V", "More");
            parser.AddOption("oneof", null, false, OptionValueType.OneOf, "C", new[] { "red", "blue" }, "One of");
            parser.AddOption("moreof", null, false, OptionValueType.MoreOf, "C", new[] { "red", "blue" }, "More of");

            // No main option is declared here, so the leading "free" yields "Main option not
            // allowed.". "--one" and "--more" get no value because the next word is another
            // option. "--zm=" has nothing after '='.
            Assert.False(parser.Parse(new[] { "free", "-v=3", "--zo", "a,b", "--one", "--more", "--oneof", "red,pink", "--moreof", "--zzz", "-", "--=x", "--zm=" }));

            var expected = new[]
            {
                "'-' is not a valid argument",
                "'--=x' is not a valid argument",
                "'--zm=' missing argument value",
                "Option '-v' does not require any values",
                "Missing '-q' option",
                "Option '--zo' requires zero or one value",
                "Option '--one' requires exactly one value",
                "Option '--more' requires one or more values",
                "Option '--oneof' requires exactly one of the following values: 'red' or 'blue'",
                "'pink' is not a valid value for option '--oneof'",
                "Option '--moreof' requires one or more of the following values: 'red' or 'blue'",
                "Invalid option '--zzz'",
                "Main option not allowed.",
            };
            // Blank lines are dropped and both lists are sorted, so the test checks the set of
            // messages, not their order.
            var lines = parser.ErrorText.Split(NL, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(expected.OrderBy(x => x), lines.OrderBy(x => x));
        }

        [Fact]
        public void ResultTextListsEachKeyWithItsValues()
        {
            var parser = new ParseArguments();
            parser.AddOption("out", null, false, OptionValueType.MoreFree, "PATH", "Output");
            parser.AddOption(null, "v", false, OptionValueType.None, string.Empty, "Verbose");
            parser.AddOption("directory", null, false, OptionValueType.MoreFree, "DIR", "Directories");

            Assert.True(parser.Parse(new[] { "--out", "a,b", "-v", "--directory", "src,lib" }));

            // The expected text pads each key to ten columns before its first value. "--directory"
            // is longer, so only one space follows it. Later values are indented ten spaces,
            // entries are separated by a blank line, and there is no trailing newline. The
            // short-only -v is listed by its short name.
            Assert.Equal(
                "--out     a" + NL + "          b" + NL + NL + "-v" + NL + NL + "--directory src" + NL + "          lib",
                parser.ResultText);
        }

        [Fact]
        public void LookupsFindValuesByLongNameAfterParse()
        {
            var parser = new ParseArguments();
            parser.AddOption("output", "o", false, OptionValueType.MoreFree, "PATH", "Output");
            parser.AddOption("verbose", null, false, OptionValueType.None, string.Empty, "Verbose");

            Assert.True(parser.Parse(new[] { "-o", "x,y", "--verbose" }));

            Assert.True(parser.Exists("--output"));
            // GetValue gives the first value, here "x" from "x,y".
            Assert.Equal("x", parser.GetValue("--output"));
            Assert.Equal(2, parser.GetValueCount("--output"));
            Assert.Equal("y", parser.GetValueByIndex("--output", 1));
            // An index past the last value gives null rather than throwing.
            Assert.Null(parser.GetValueByIndex("--output", 2));
            Assert.True(parser.Exists("--verbose"));
            Assert.Equal(0, parser.GetValueCount("--verbose"));
            // An option never declared reports false, null and a count of 0, with no exception.
            Assert.False(parser.Exists("--missing"));
            Assert.Null(parser.GetValue("--missing"));
            Assert.Equal(0, parser.GetValueCount("--missing"));
        }

        [Fact]
        public void CreateHelpTextAlignsWrapsAndAddsTheLegend()
        {
            var parser = new ParseArguments();
            parser.AddOption(string.Empty, null, true, OptionValueType.MoreFree, "FILE", "Files to read");
            parser.AddOption("output", "o", false, OptionValueType.ZeroOrOneFree, "PATH", "File that receives the result of the run");
            parser.AddOption("tag", null, false, OptionValueType.ZeroOrMoreFree, "TAG", "Tags");

            // With width 40, descriptions start at column 20. "File that receives" fills 38
            // columns, and adding " the" would make 42, so the text wraps there. The suffixes ?, *
            // and + mark zero-or-one, zero-or-more and one-or-more values. A long-only option is
            // indented three spaces to line up with the "-o " prefix.
            string help = parser.CreateHelpText(40, true);

            Assert.Equal(
                "FILE+               Files to read" + NL + NL
                + "-o --output PATH?   File that receives" + NL
                + "                    the result of the" + NL
                + "                    run" + NL
                + "   --tag TAG*       Tags" + NL + NL
                + "? Accepted zero or one values" + NL
                + "* Accepted zero or more values" + NL
                + "+ Accepted one or more values" + NL,
                help);
            // Every line, wrapped ones and legend included, must fit the requested width.
            Assert.All(help.Split(NL), line => Assert.True(line.Length <= 40, line));
            // With the legend flag false, the help text has no legend.
            Assert.DoesNotContain("Accepted", parser.CreateHelpText(40, false));
        }

        [Fact]
        public void CaseFlagsDecideWhetherNamesAndValuesMatch()
        {
            var args = new[] { "-O", "a", "--Output", "b", "--color", "Green" };

            // With all three flags false, "-O", "--Output" and "Green" all match their lowercase
            // declarations, and both values reach --output.
            var insensitive = new ParseArguments(false, false, false);
            insensitive.AddOption("output", "o", false, OptionValueType.MoreFree, "PATH", "Output");
            insensitive.AddOption("color", null, false, OptionValueType.OneOf, "COLOR", new[] { "green" }, "Color");
            Assert.True(insensitive.Parse(args));
            Assert.Equal(2, insensitive.GetValueCount("--output"));

            // The parameterless constructor rejects each of the three mixed-case words.
            var sensitive = new ParseArguments();
            sensitive.AddOption("output", "o", false, OptionValueType.MoreFree, "PATH", "Output");
            sensitive.AddOption("color", null, false, OptionValueType.OneOf, "COLOR", new[] { "green" }, "Color");
            Assert.False(sensitive.Parse(args));
            Assert.Contains("Invalid option '-O'", sensitive.ErrorText);
            Assert.Contains("Invalid option '--Output'", sensitive.ErrorText);
            Assert.Contains("'Green' is not a valid value", sensitive.ErrorText);
        }

        [Fact]
        public void SecondParseSeesOnlyItsOwnArguments()
        {
            var parser = new ParseArguments();
            parser.AddOption(string.Empty, null, false, OptionValueType.MoreFree, "FILE", "Files");
            parser.AddOption("output", "o", true, OptionValueType.OneFree, "PATH", "Output");
            parser.AddOption(null, "v", false, OptionValueType.None, string.Empty, "Verbose");

            Assert.True(parser.Parse(new[] { "a.txt", "-o", "x", "-v" }));
            // The required -o is satisfied here by the --output=y form.
            Assert.True(parser.Parse(new[] { "b.txt", "--output=y" }));

            // Nothing from the first Parse survives: -v, "a.txt" and "x" are gone.
            Assert.False(parser.Exists("-v"));
            Assert.Equal(new[] { "b.txt" }, Values(parser, string.Empty));
            Assert.Equal("y", parser.GetValue("--output"));
        }

        /// <summary>
        /// Collects every value of one key in index order, using the count to bound the indexes.
        /// </summary>
        private static string[] Values(ParseArguments parser, string name)
        {
            return Enumerable.Range(0, parser.GetValueCount(name)).Select(i => parser.GetValueByIndex(name, i)).ToArray();
        }
    }
}
