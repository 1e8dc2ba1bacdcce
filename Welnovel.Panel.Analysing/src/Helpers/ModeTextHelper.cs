/*
 * Builds the instrument mode text: a localized line naming the last used method file, when one is
 * known, followed by the instrument's own mode text.
 */
using System;
using System.Text;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Analysing.Helpers
{
	internal static class ModeTextHelper
	{
		public static string GetModeText(IInstrument2 instrument)
		{
			try
			{
				PanelThreadHelper.AdjustCurrentThreadCulture();
				var modeText = instrument.GetModeText;
				var instrumentModeText = new StringBuilder();
				// A failure while reading the last method only drops that line; any other failure
				// is logged and the result is null.
				try
				{
					var fileName = System.IO.Path.GetFileName(LastMethodHelper.Instance.LastMethod);

					if (!string.IsNullOrEmpty(fileName))
						instrumentModeText.AppendLine(string.Format(Welnovel.Panel.Analysing.Properties.Resources.InstrumentMethod, fileName));
				}
				catch
				{
				}

				instrumentModeText.AppendLine(modeText);
				return instrumentModeText.ToString();
			}
			catch (Exception ex)
			{
				EventsLogger.Error("ModeTextHelper", ex, "{c0faccb3-3c26-4bf3-8222-95f819b7d061}");
			}
			return null;
		}
	}
}
