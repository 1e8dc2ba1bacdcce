/*
 * Holds one label-value row for the statistics table; trailing spaces and tabs are trimmed from
 * the label, so "Name:  " becomes "Name:".
 */
using System.Diagnostics.CodeAnalysis;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public class StatItem
	{
		public StatItem(string text, string value)
		{
			Text = text.TrimEnd(' ', '\t');
			Value = value;
		}

		public string Text { get; private set; }
		public string Value { get; private set; }
	}
}
