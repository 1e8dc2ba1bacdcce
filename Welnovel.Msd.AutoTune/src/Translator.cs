/*
 * Looks up display names in a tab-separated table, using the column for the current culture's
 * two-letter language, chosen once at construction.
 */
using System.IO;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Reference.Helpers;

namespace Welnovel.Msd.AutoTune
{
	class Translator
	{
		/// <summary>
		/// Returns the key itself when the cell is null.
		/// </summary>
		public string this[string key] { get { return _rows[_rows.Row(key), _col] ?? key; } }

		private readonly TabRows _rows;
		private readonly int _col;

		public Translator(string path)
		{
			try
			{
				using (var stream = new StreamReader(path))
					_rows = new TabRows(stream);
			}
			catch { _rows = new TabRows(); }

			_col = _rows.Col(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
		}
	}
}
