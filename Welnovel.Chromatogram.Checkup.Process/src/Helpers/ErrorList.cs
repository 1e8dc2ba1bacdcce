/*
 * Collects distinct error messages in one shared, lazily created list, which callers fill, read as
 * a single text and clear.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    class ErrorList
    {
        private static ErrorList _errorList;
        private readonly List<string> _errors = new List<string>();

        public static ErrorList Current
        {
            get { return _errorList ?? (_errorList = new ErrorList()); }
        }

        public void Add(string error)
        {
            if (_errors.Contains(error))
            {
                return;
            }
            _errors.Add(error);
        }

        public string Text
        {
            get
            {
                if (_errors.Any())
                {
                    // The verbatim @"\n" joins the messages with the two characters backslash and
                    // n, not a line break; an empty list gives null.
                    return string.Join(@"\n", _errors);
                }
                return null;
            }
        }

        public void Clear()
        {
            _errors.Clear();
        }
    }
}
