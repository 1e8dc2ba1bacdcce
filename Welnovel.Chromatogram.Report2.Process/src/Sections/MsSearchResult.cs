/*
 * Builds the report table of mass-spectrum library search hits. Default lists the selectable
 * columns, with Time, Name, Probability, Match and RMatch on by default and the rest off.
 * GetReportSection takes the MS search result from the plugin data, and GetSubSection writes one
 * row for each candidate component of each spectrum. Active parameters decide which columns appear
 * and in what order. When no search data exists, a placeholder message is shown instead of a
 * table.
 */
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.ViewModel;
using Welnovel.Analytic31.ViewModel.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
 
namespace Welnovel.Chromatogram.Report2.Sections
{
    public class MsSearchResult
    {
        public const string Id = "MsSearchResult";
        
        const string MsSearchResultName = "MsSearchResultName";
        const string MsSearchResultTime = "MsSearchResultTime";
        const string MsSearchResultProbability = "MsSearchResultProbability";
        const string MsSearchResultMatch = "MsSearchResultMatch";
        const string MsSearchResultRMatch = "MsSearchResultRMatch";
        const string MsSearchResultCas = "MsSearchResultCas";
        const string MsSearchResultNist = "MsSearchResultNist";
        const string MsSearchResultLib = "MsSearchResultLib";
        const string MsSearchResultFormula = "MsSearchResultFormula";
        const string MsSearchResultMass = "MsSearchResultMass";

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
					new Parameter() { Name = MsSearchResultTime, IsMovable = true, IsLock = true, IsActive = true, DisplayTotals = -1, Value = "F3", Action = ActionId.RoundAndTotals},
					new Parameter() { Name = MsSearchResultName, IsMovable = true, IsLock = true, IsActive = true, DisplayTotals = -1, Value = ""},
					new Parameter() { Name = MsSearchResultProbability, IsMovable = true, IsLock = true, IsActive = true, DisplayTotals = -1, Value = "F2", Action = ActionId.RoundAndTotals},
					new Parameter() { Name = MsSearchResultMatch, IsMovable = true, IsLock = true, IsActive = true, DisplayTotals = -1, Value = ""},
					new Parameter() { Name = MsSearchResultRMatch, IsMovable = true, IsLock = true, IsActive = true, DisplayTotals = -1, Value = ""},
					new Parameter() { Name = MsSearchResultCas, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = ""},
					new Parameter() { Name = MsSearchResultNist, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = ""},
					new Parameter() { Name = MsSearchResultLib, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = ""},
					new Parameter() { Name = MsSearchResultFormula, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = ""},
					new Parameter() { Name = MsSearchResultMass, IsMovable = true, IsLock = true, IsActive = false, DisplayTotals = -1, Value = ""},
                }
            };

            foreach (var p in section.Parameters)
                p.Id = p.Name;

            return section;
        }

        public static ReportSection GetReportSection(PluginData data, SettingsSection settingsSection)
        {

            var section = new ReportSection
            {
                Id = Id,
                Name = settingsSection.GetName(),
                IsNewPdfPage = settingsSection.IsNewPage(),
                SubSections = new List<ReportSubSection>()
            };

            // Missing search data gives a section with only the placeholder message.
            if (data.ObjectTables == null || data.ObjectTables.Count < 1 || data.ObjectTables["Analytic31MSD"] == null)
            {
                section.AddSubSection(GetSubSectionHolder());
                return section;
            }

            var msdResult = data.ObjectTables["Analytic31MSD"] as ReportMSDSearchResult;
            // When the entry exists but is not a ReportMSDSearchResult, the section is returned
            // with no subsections and so has no placeholder either.
            if (msdResult == null)
            {
                return section;
            }
          
            section.AddSubSection(GetSubSection(msdResult, settingsSection));
            return section;
        }

        static ReportSubSection GetSubSection(ReportMSDSearchResult msdResult, SettingsSection settingsSection)
        {

            var reportSubSection = new ReportSubSection
            {
                Id = Id,
                Style = TableStyle.SimpleAlternateRow,
            };

			// Only active parameters become columns, in their current list order, so moving
			// parameters in the settings reorders the table.
			List<Parameter> parameters = settingsSection.Parameters.Where(p => p.IsActive).ToList();
			// GroupForColumns holds the position of the Time column within the active list. For
			// example, if Time is the second active parameter, this is [1], and it is empty when
			// Time is inactive.
			reportSubSection.GroupForColumns = parameters.Where(p => p.Id == MsSearchResultTime).Select(p => parameters.IndexOf(p)).ToList();
			
            var reportTriangles = msdResult.Triangles;
            var table = new ReportTable();
		
            foreach (ReportTriangle triangle in reportTriangles)
            {
                // Every component gets its own row, and each row repeats the retention time of its
                // spectrum, so one spectrum with three candidates gives three rows with the same
                // time.
                foreach (ReportNISTComponent component in triangle.Components)
                {
                    var row = new Cells();
                    foreach(Parameter parameter in parameters)
					{
						var format = settingsSection.GetRoundFormat(parameter.Name);
						var res = Process.ReportHelper.GetResValue(parameter.Name);
						// The header is registered by parameter Id from the parameter's resource
						// text.
						reportSubSection.AddKeyAndSimpleHeader(parameter.Id, res.Break());
						object val = null;
						// The column's value is chosen by the parameter Id. An Id not listed here
						// leaves the value null, and the cell is still added so that the columns
						// stay aligned.
						switch(parameter.Id)
						{
							case MsSearchResultTime:
								val = triangle.ReperTime;
								break;
							case MsSearchResultName:
								val = component.Name.Name;
								break;
							case MsSearchResultProbability:
								val = component.Probability;
								break;
							case MsSearchResultMatch:
								val = component.SimNum;
								break;
							case MsSearchResultRMatch:
								val = component.RevSimNum;
								break;
							case MsSearchResultCas:
								// The CAS number is printed with hyphens using a custom numeric
								// format that fills digits from the right. For example, 7732185
								// gives "7732-18-5" and 64 gives "6-4". When AdvancedInfo is null,
								// the lifted comparison is false and the second branch yields
								// null.
								val = component.AdvancedInfo?.CasNo<1000?component.AdvancedInfo?.CasNo.ToString("##-#"):component.AdvancedInfo?.CasNo.ToString("#######-##-#");
								break;
							case MsSearchResultNist:
								val = component.AdvancedInfo?.NistNo;
								break;
							case MsSearchResultLib:
								val = component.Library;
								break;
							case MsSearchResultFormula:
								val = component.AdvancedInfo?.Formula;
								break;
							case MsSearchResultMass:
								val = component.AdvancedInfo?.MolecularMass;
								break;
						}
						// Every column uses the rounding format read from its own parameter.
						row.AddCell(val, format);	
					}
                    
                    table.Add(row);
                }
            }

            reportSubSection.Table = table;

            return reportSubSection;
        }

        /// <summary>
        /// Builds the italic placeholder message used when the plugin data holds no search result.
        /// </summary>
        static ReportSubSection GetSubSectionHolder()
        {
            var subSection = new ReportSubSection();

            subSection.Messages = new Cells
            {
                new Cell(Welnovel.Chromatogram.Report2.Properties.Resources.MsSearchResultHolder, CellStyle.Italic8)
            };
 
            return subSection;
        }
    }
}
