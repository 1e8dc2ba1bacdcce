/*
 * Parses the process command line once into a lowercase-keyed dictionary. ConverterParams exposes
 * the parsed values as static properties. A "/name" argument marks a switch as present,
 * "name=value" stores a value with its quotes removed, and any other argument is taken as the
 * initial chromatogram path.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Converter.Common.Helpers
{
    [Localizable(false)]
    internal class CommandLineHelper
    {
        /// <summary>
        /// Not lowercased at storage, so a typed "initialchromatogram=x" argument is stored under a
        /// separate key and never read through this constant.
        /// </summary>
        internal const string InitialChromatogramKey = "InitialChromatogram";
        internal const string CreateProject = "createproject";

        private readonly Dictionary<string, string> _commandLineParams = new Dictionary<string, string>();

        internal CommandLineHelper()
        {
            Parse();
        }

        /// <summary>
        /// Returns null for absent keys. Lookups must use lowercase keys, because Parse lowercases
        /// every parsed name.
        /// </summary>
        internal string this[string key]
        {
            get
            {
                string value;
                _commandLineParams.TryGetValue(key, out value);
                return value;
            }
        }

        private void Parse()
        {
            // The first element is the executable path, so it is skipped.
            foreach (string argValue in Environment.GetCommandLineArgs().Skip(1))
            {
                // пришел ключ
                if (argValue.IndexOf("/", StringComparison.Ordinal) == 0)
                {
                    var key = argValue.Substring(1);
                    // For example, "/CreateProject" is stored as key "createproject" with a
                    // non-null marker value.
                    _commandLineParams[key.ToLower()] = "Exists";
                }
                else
                {
                    var equalIndex = argValue.IndexOf("=", StringComparison.Ordinal);
                    // No '=' or a leading '=' makes the argument the chromatogram path. When
                    // several such arguments appear, the last one wins.
                    if (equalIndex <= 0)
                        _commandLineParams[InitialChromatogramKey] = argValue.Replace("\"", "");
                    else
                        _commandLineParams[argValue.Substring(0, equalIndex).ToLower()] = argValue.Substring(equalIndex + 1).Replace("\"","");
                }
            }
        }
    }

    public static class ConverterParams
    {
        public static string InitialChromatogram
        {
            get { return Helper[CommandLineHelper.InitialChromatogramKey]; }
        }

        public static bool CreateProject
        {
            // True whenever the key is present with any value, so "createproject=no" also counts
            // as true.
            get { return Helper[CommandLineHelper.CreateProject] != null; }
        }
        /// <summary>
        /// Static field initialization parses the command line once, before either property is
        /// first read.
        /// </summary>
        private static readonly CommandLineHelper Helper = new CommandLineHelper();
    }
}
