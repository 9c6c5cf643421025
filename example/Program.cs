/*
 * Example program: declares a few options, parses its own arguments and prints the result, the
 * errors or the help.
 */
using System;
using Zalmerio.CommandLine;

namespace Zalmerio.CommandLine.Example
{
    /// <summary>
    /// Example program
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Program entry point
        /// </summary>
        /// <param name="args">Command line arguments</param>
        /// <returns>0 on success, 1 on a parsing error</returns>
        private static int Main(string[] args)
        {
            var parser = new ParseArguments(true, true, false);

            parser.AddOption(string.Empty, null, true, OptionValueType.MoreFree, "FILE", "Files to read");
            parser.AddOption("output", "o", false, OptionValueType.OneFree, "PATH", "File that receives the result");
            parser.AddOption("verbose", "v", false, OptionValueType.None, string.Empty, "Print more details");
            parser.AddOption("color", "c", false, OptionValueType.OneOf, "COLOR", new[] { "red", "green", "blue" }, "Color of the output: red, green or blue");
            parser.AddOption("help", "h", false, OptionValueType.None, string.Empty, "Show this help");

            bool parsed = parser.Parse(args);

            if (parser.Exists("--help"))
            {
                Console.Write(parser.CreateHelpText(79, true));
                return 0;
            }

            if (!parsed)
            {
                Console.Error.Write(parser.ErrorText);
                Console.Error.WriteLine();
                Console.Error.Write(parser.CreateHelpText(79, true));
                return 1;
            }

            Console.WriteLine(parser.ResultText);
            return 0;
        }
    }
}
