/*
 * Builds a report section that shows one temperature. The temperature is read from a named channel
 * at the retention time of a selected peak. Default supplies the settings template.
 * GetReportSection reads those settings through GetRetentionTemperatureResult and then renders the
 * result with GetMainTemplate as a single sub-section. The channel name, component filter and
 * correction factor come only from the section's parameters, so the section shows 0 until the
 * template's empty channel and component values are filled in.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Report2.Properties;


namespace Welnovel.Chromatogram.Report2.Sections
{
	public class SpecialRetentionTemperature
	{
		/// <summary>
		/// Copied into every template built by Default, so a stored section's version can be
		/// compared with this value.
		/// </summary>
		public static int Version = 2;

		public const string Id = "SpecialRetentionTemperature";

		/// <summary>
		/// These constants hold the same parameter names that Default and
		/// GetRetentionTemperatureResult write out as literals. Renaming one side alone would break
		/// the lookup.
		/// </summary>
		private const string TemperatureChannelName = "RetentionTemperatureTemperatureChannelName";

		private const string ComponentName = "RetentionTemperatureComponentName";

		private const string CorrectionFactor = "RetentionTemperatureCorrectionFactor";

		/// <summary>
		/// Builds a fresh template each call. Every parameter is fixed in place (IsMovable false).
		/// The correction factor starts at 1.0, so an unedited section reports raw sample values.
		/// </summary>
		public static SettingsSection Default()
		{
			SettingsSection settingsSection = new SettingsSection()
			{
				Version = SpecialRetentionTemperature.Version,
				Id = "SpecialRetentionTemperature",
				Name = "SpecialRetentionTemperature",
				IsActive = true,
				Parameters = new ObservableCollection<Parameter>()
				{
					new Parameter()
					{
						Name = "CommonNewPdfPage",
						IsMovable = false,
						Value = false
					},
					new Parameter()
					{
						Name = "CommonHideHeader",
						IsMovable = false,
						Value = false
					},
					new Parameter()
					{
						Name = "RetentionTemperatureTemperatureChannelName",
						IsMovable = false,
						Value = ""
					},
					new Parameter()
					{
						Name = "RetentionTemperatureComponentName",
						IsMovable = false,
						Value = ""
					},
					new Parameter()
					{
						Name = "RetentionTemperatureCorrectionFactor",
						IsMovable = false,
						Value = 1.0
					}
				}
			};
			// Gives each parameter an Id equal to its name, which is the key that GetValue later
			// looks up.
			foreach (Parameter parameter in settingsSection.Parameters)
			{
				parameter.Id = parameter.Name;
			}
			return settingsSection;
		}

		public static ReportSection GetReportSection(PluginData data, SettingsSection section)
		{
			ReportSection reportSection = new ReportSection()
			{
				Name = section.GetName(),
				IsNewPdfPage = section.IsNewPage(),
				SubSections = new List<ReportSubSection>()
			};
			// The result must be computed before the template is built, because GetMainTemplate
			// only formats what it is given.
			RetentionTemperatureResult mainResult = SpecialRetentionTemperature.GetRetentionTemperatureResult(data, section);
			reportSection.SubSections.Add(SpecialRetentionTemperature.GetMainTemplate(mainResult, data));
			return reportSection;
		}

		public static ReportSubSection GetMainTemplate(RetentionTemperatureResult result, PluginData data)
		{
			ReportSubSection reportSubSection = new ReportSubSection()
			{
				IsNumerableMessages = false,
				Messages = new Cells()
			};
			Cells cells = new Cells();
			((Collection<Cell>)cells).Add(new Cell(string.Format("Температура удерживания {0}, {1} : {2}", result.ChannelName, result.ComponentName, result.Temperature), "R"));
			Cells cells2 = cells;
			reportSubSection.Messages = cells2;
			// The warning is added when no channel, integrable or not, carries the configured
			// name. This includes the case of an empty channel setting.
			if (!data.Package.Chromatogram.Channels.Any(
				(Welnovel.Chromatogram.Model.Channel a) => a.Name == result.ChannelName))
			{
				cells2.AddCell(Resources.RetentionTemperatureWarning, CellStyle.Warning, "R");
			}
			return reportSubSection;
		}

		private static RetentionTemperatureResult GetRetentionTemperatureResult(PluginData data, SettingsSection section)
		{
			// The component setting filters peaks by name. A peak is kept when its name stands in
			// this text as a whole entry, not bordered by letters or digits, so "A,B" selects peaks
			// named "A" and "B", and "AB" does not select "A". An empty setting keeps every peak.
			string text = section.GetValue("RetentionTemperatureComponentName", "");
			// The fallback of 1.0 matches the template default, so a missing parameter leaves the
			// sample value unscaled.
			double correctionFactor = section.GetValue("RetentionTemperatureCorrectionFactor", 1.0);
			string value = section.GetValue("RetentionTemperatureTemperatureChannelName", "");
			// The temperature channel is searched among all channels, while peaks are taken only
			// from integrable channels below. The two can therefore be different channels.
			Welnovel.Chromatogram.Model.Channel channel = data.Package.Chromatogram.Channels.FirstOrDefault((Welnovel.Chromatogram.Model.Channel a) => a.Name == value);
			// This value is overwritten by every matching peak, so the last match over all
			// integrable channels and their peaks wins. If nothing matches, it stays 0.
			double result = 0.0;
			ReportSubSection reportSubSection = new ReportSubSection()
			{
				Messages = new Cells()
			};
			if (reportSubSection.Images == null)
			{
				reportSubSection.Images = new List<ReportImage>();
			}
			// Only integrable channels are scanned for peaks.
			foreach (Welnovel.Chromatogram.Model.Channel item in data.Package.Chromatogram.Channels.Where((Welnovel.Chromatogram.Model.Channel c) => c.IsIntegrable))
			{
				foreach (Peak peak in item.Peaks)
				{
					// Peaks without points are skipped, because their top time cannot be read.
					// Regex.Escape keeps names with symbols such as "+" or "(" literal inside the
					// pattern.
					if (peak.Points == null || (!string.IsNullOrEmpty(text) && !Regex.IsMatch(text,
						@"(?<![\p{L}\p{N}])" + Regex.Escape(peak.Name) + @"(?![\p{L}\p{N}])")))
					{
						continue;
					}
					// When the temperature channel is absent, the result is left unchanged, so it
					// stays 0.
					if (channel == null)
					{
						reportSubSection.Messages.AddCell(Resources.RetentionTemperatureWarning, CellStyle.Warning, "R");
					}
					else
					{
						// The temperature is read at the peak-top retention time. For example, a
						// sample value of 120.5 at that time with a correction of 1.0 gives 120.5.
						result = channel.Samples.ItemByTime(peak.Points.Top.Time) * correctionFactor;
					}
				}
			}
			// The returned object carries the raw settings text, so the rendered line shows the
			// channel and component names exactly as the user typed them.
			return new RetentionTemperatureResult
			{
				ChannelName = value,
				ComponentName = text,
				CorrectionFactor = correctionFactor,
				Temperature = result
			};
		}
	}
}
