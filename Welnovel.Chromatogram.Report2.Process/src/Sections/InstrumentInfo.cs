/*
 * Turns the instrument description stored with the chromatogram into a two-column bordered table
 * for the report. Default builds the section's settings, and GetReportSection reads the instrument
 * text from the plugin data. The text is split into lines that fill the left column first and then
 * the right column.
 */
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.Script.Serialization;
 
namespace Welnovel.Chromatogram.Report2.Sections
{
    /// <summary>
    /// Default must run before the static Version is meaningful, because it is the only code here
    /// that assigns Version.
    /// </summary>
    public class InstrumentInfo
    {
        public const string Id = "InstrumentInfo";
    
        public static int Version { get; set; }

        // Default parameters
        public static SettingsSection Default()
        {
            Version = 1;
            
            var section = new SettingsSection
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = false,
                Parameters = new ObservableCollection<Parameter>()
                {
                   	new Parameter() { Name = "CommonNewPdfPage", IsMovable = false, Value = false},
					new Parameter() { Name = "CommonHideHeader", IsMovable = false, Value = false},
                }
            };

            // Each parameter's Id is copied from its Name, so lookups by Id and by Name find the
            // same parameter.
            foreach (var p in section.Parameters)
                p.Id = p.Name;

            return section;
        }

        public static ReportSection GetReportSection(PluginData data, SettingsSection settingsSection)
        {
            var section = new ReportSection
            {
                Name = settingsSection.GetName(),
                IsNewPdfPage = settingsSection.IsNewPage()
            };

			// Only the text before the first NUL character is used. A missing chromatogram or
			// instrument gives an empty string, which still splits into one empty line.
			var instrInfoLines = ((data.Package.Chromatogram?.Instrument?.Split('\0')[0] ?? "")
				.Replace("℃", "°C")
				.Split('\n')).ToList();
			// Pads to an even count so the second column has a partner for every row. An empty
			// instrument string becomes two empty lines, which makes one blank row.
			if(instrInfoLines.Count % 2 != 0)
			{
				instrInfoLines.Add("");
			}
			var countRows = instrInfoLines.Count / 2;
			var table = new ReportTable();
			for(int i = 0; i < countRows; i++)
			{
				var reportRow = new Cells();
				for(int j = 0; j < 2; j++)
				{
					reportRow.AddCell(instrInfoLines[i+j*countRows], "R");
				}
				table.Add(reportRow);
			}
			
			section.SubSections = new List<ReportSubSection>
            {
                new ReportSubSection { Style = TableStyle.Borders2Column, Table = table }
            };

            return section;
        }
    }
}
