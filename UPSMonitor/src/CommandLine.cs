/*
 * Parses the process's command-line arguments into a case-insensitive key/value table and exposes
 * a few typed options. CommandLineParser fills a static dictionary: the first argument goes under
 * ExeName, "/name" becomes name → "1", and "name=value" becomes name → value. CommandLine builds a
 * parser and reads the language, show and connect options through its indexer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UPSMonitor
{
    public class CommandLineParser
    {
        public const string ExeName = @"\*exename";
        public const string Ru = "ru";
        public const string Rus = "rus";
        public const string En = "en";
        public const string Eng = "eng";

        /// <summary>
        /// Static, so every parser instance shares it; keys are stored lower-cased.
        /// </summary>
        private static readonly Dictionary<string, string> CommandLineParams = new Dictionary<string, string>();

        private static void AddToDic(string key, string value)
        {
            key = key.ToLower();
            // The first occurrence of a key wins; a later duplicate such as a second "/show" is
            // dropped.
            if (!CommandLineParams.ContainsKey(key))
                CommandLineParams.Add(key, value);
        }


        public CommandLineParser()
        {
            var commandLineArgs = Environment.GetCommandLineArgs();
            for (var i = 0; i < commandLineArgs.Count(); i++)
                if (i == 0)
                {
                    CommandLineParams.Add(ExeName, commandLineArgs[i]);
                }
                else
                {
                    var firstPos = commandLineArgs[i].IndexOf("/", StringComparison.Ordinal);
                    if (firstPos == 0)
                    {                        
                        // A leading slash makes the whole rest the key even if it contains "=", so
                        // "/a=b" stores key "a=b" with value "1".
                        AddToDic(commandLineArgs[i].Substring(firstPos + 1), "1");
                        continue;
                    }
                    var pos = commandLineArgs[i].IndexOf("=", StringComparison.Ordinal);
                    // Arguments with no "=" or with "=" first, such as "=x", are ignored.
                    if (pos <= 0)
                        continue;
                    AddToDic(commandLineArgs[i].Substring(0, pos), commandLineArgs[i].Substring(pos + 1));
                }
        }


        /// <summary>
        /// Lower-cases the key to match how it was stored, and returns null for an absent key
        /// instead of throwing.
        /// </summary>
        public string this[string key] => !CommandLineParams.ContainsKey(key.ToLower()) ? null : CommandLineParams[key.ToLower()];
    }

    public class CommandLine
    {
        public bool Rus { get; private set; }
        public bool Eng { get; private set; }
        public string Connect { get; private set; }
        public bool Show { get; private set; }

        private readonly CommandLineParser _commandLineParser = new CommandLineParser();

        public CommandLine()
        {
            // An option counts only with a non-empty value, so "ru=" leaves Rus false while "/ru"
            // sets it.
            Rus = !string.IsNullOrEmpty(_commandLineParser["ru"]) || !string.IsNullOrEmpty(_commandLineParser["rus"]);
            Eng = !string.IsNullOrEmpty(_commandLineParser["en"]) || !string.IsNullOrEmpty(_commandLineParser["eng"]);
            Show = !string.IsNullOrEmpty(_commandLineParser["show"]);
            Connect = _commandLineParser["connect"];
        }

        public static Guid GetGuid(string stringGuid)
        {
            try
            {
                // Drops the first and last character, such as surrounding braces, before parsing;
                // null, too short or malformed input yields Guid.Empty.
                return Guid.Parse(stringGuid.Substring(1, stringGuid.Length - 2));
            }
            catch (Exception)
            {
                return Guid.Empty;
            }
        }
    }
}
