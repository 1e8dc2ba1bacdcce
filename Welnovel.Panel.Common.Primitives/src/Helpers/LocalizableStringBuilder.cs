/*
 * Builds one LocalizableString from several format fragments, renumbering each fragment's
 * placeholders so they all point into one shared parameter list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    /// <summary>
    /// Класс для формирования локализуемых строк.
    /// В нем можно создавать строку с условием, записанным в формате .NET-форматирования строки.
    /// Каждый раз при добавлении элемента - его позиция сдвигается
    /// </summary>
    public class LocalizableStringBuilder
    {
        private readonly StringBuilder _stringBuilder = new StringBuilder();
        private readonly List<string> _parameters = new List<string>();

        public LocalizableString GetResult()
        {
            return new LocalizableString
            {
                Str = _stringBuilder.ToString(),
                Params = _parameters.ToArray()
            };
        }

        public void AppendLine(string str, params object[] parameters)
        {
            _stringBuilder.AppendLine(AddNewString(str, parameters));
        }

        public void Append(string str, params object[] parameters)
        {
            _stringBuilder.Append(AddNewString(str, parameters));
        }

        private string AddNewString(string str, params object[] parameters)
        {
            var regex = new Regex(@"\{(\d+)\}");
            // The shift uses the count from before this fragment's parameters are added.
            // Append("{0} of {1}", a, b) followed by Append("x={0}", c) yields "{0} of {1}x={2}"
            // with parameters a, b, c. Only bare {n} placeholders match, so ones like {0:F2} stay
            // as written.
            var newFormat = regex.Replace(str, it =>
                "{" + (System.Convert.ToInt32(it.Groups[1].Value) + _parameters.Count) + "}");

            // Parameters are stored as strings at the moment they are appended, with null stored
            // as an empty string.
            _parameters.AddRange(parameters.Select(p => p?.ToString() ?? ""));
            return newFormat;
        }
    }
}
