/*
 * Builds the sample-information section of a chromatogram report. Default creates the settings
 * section and its ordered list of parameters. GetReportSection turns the active parameters into a
 * table of parameter name and value, and GetValue reads and formats each value from a
 * chromatogram. When ReportExt.IsCallFromAverages is set, each parameter gets one row per
 * chromatogram, sorted by Number, and a number column sits between name and value. Input extras
 * named in the project's passport fields are appended as further rows, and channel AdditionInfo
 * strings become the subsection's messages.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.Panel.InstrumentInfo;
using Welnovel.ReportHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Welnovel.Chromatogram.Report2.Sections
{
    public class SampleInfo
    {
        #region Constants
        /// <summary>
        /// Used as the section Id, the default section name and the subsection Id.
        /// </summary>
        public const string Id = "SampleInfo";
        /// <summary>
        /// Public, unlike the other parameter names. The table builder also checks it to decide
        /// whether passport-field rows are appended.
        /// </summary>
        public const string SampleInfoUserParams = "SampleInfoUserParams";

        /// <summary>
        /// nameof makes each value equal to its identifier. These strings become both Name and Id
        /// of a parameter, and GetValue switches on Id, so changing one alters the key that selects
        /// its case.
        /// </summary>
        private const string SampleInfoApp = nameof(SampleInfoApp);
        private const string SampleInfoAnalyst = nameof(SampleInfoAnalyst);
        private const string SampleInfoAnalysisDate = nameof(SampleInfoAnalysisDate);
        private const string SampleInfoNumber = nameof(SampleInfoNumber);
        private const string SampleInfoMethod = nameof(SampleInfoMethod);
        private const string SampleInfoSampleName = nameof(SampleInfoSampleName);
        private const string SampleInfoDilution = nameof(SampleInfoDilution);
        private const string SampleInfoVolume = nameof(SampleInfoVolume);
        private const string SampleInfoColumn = nameof(SampleInfoColumn);
        private const string SampleInfoComments = nameof(SampleInfoComments);
        private const string SampleInfoFile = nameof(SampleInfoFile);
        private const string SampleInfoEquipment = nameof(SampleInfoEquipment);
        private const string SampleInfoSamplingDate = nameof(SampleInfoSamplingDate);
        private const string SampleInfoSamplingLocation = nameof(SampleInfoSamplingLocation);
        #endregion

        #region Properties
        /// <summary>
        /// Static and shared by all callers. It stays 0 until Default runs and is then set to 4.
        /// </summary>
        public static int Version { get; set; }
        #endregion

        /// <summary>
        /// Returns a new settings section on each call. The order of Parameters is the order of the
        /// report rows, because the table builder walks the active ones with Where, which keeps
        /// order. IsActive gives each field's initial visibility.
        /// </summary>
        public static SettingsSection Default()
        {
            // Assigned before the initializer so that section.Version below picks up 4.
            Version = 4;
            var section = new SettingsSection
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        // Value means different things per parameter. For Equipment it is a
                        // template whose {Model} and {SN} tokens GetValue replaces, and Values
                        // pairs each token with a resource key. For AnalysisDate it is a DateTime
                        // format. For Volume and Dilution, "F3" is a numeric format that gives
                        // three decimals, so 2.5 becomes "2.500".
                        Name = "CommonNewPdfPage",
                        IsMovable = false,
                        Value =  false
                    },
                    new Parameter
                    {
                        Name = "CommonHideHeader",
                        IsMovable = false,
                        Value = false
                    },
                    new Parameter
                    {
                        Name = SampleInfoApp,
                        IsMovable = true,
                        IsActive = true,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = SampleInfoAnalyst,
                        IsMovable = true,
                        IsActive = false,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = SampleInfoEquipment,
                        IsMovable = true,
                        IsActive = true,
                        Value = "{Model} {SN}",
                        Values = new List<string> { "{Model}|SampleInfoModel", "{SN}|SampleInfoSn" },
                        Action = ActionId.SelectSeveralItems
                    },
                    new Parameter
                    {
                        Name = SampleInfoNumber,
                        IsMovable = true,
                        IsActive = true,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = SampleInfoAnalysisDate,
                        IsMovable = true,
                        IsActive = true,
                        IsLock = false,
                        Value = "yyyy-MM-dd HH:mm:ss"
                    },
                    new Parameter
                    {
                        Name = SampleInfoFile,
                        IsMovable = true,
                        IsActive = false,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = SampleInfoMethod,
                        IsMovable = true,
                        IsActive = true,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = SampleInfoSamplingLocation,
                        IsMovable = true,
                        IsActive = false,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = SampleInfoSamplingDate,
                        IsMovable = true,
                        IsActive = false,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = SampleInfoSampleName,
                        IsMovable = true,
                        IsActive = true,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = SampleInfoVolume,
                        IsMovable = true,
                        IsActive = true,
                        IsLock = true,
                        Value = "F3",
                        DisplayTotals = -1,
                        Action = ActionId.RoundAndTotals
                    },
                    new Parameter
                    {
                        Name = SampleInfoDilution,
                        IsMovable = true,
                        IsActive = false,
                        IsLock = true,
                        Value = "F3",
                        DisplayTotals = -1,
                        Action = ActionId.RoundAndTotals
                    },
                    new Parameter
                    {
                        Name = SampleInfoColumn,
                        IsMovable = true,
                        IsActive = false,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = SampleInfoUserParams,
                        IsMovable = true,
                        IsActive = false,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = SampleInfoComments,
                        IsMovable = true,
                        IsActive = false,
                        IsLock = true
                    }
                }
            };
            // Id is copied from Name so that GetValue's switch and the Id comparisons in the table
            // builder match these constants.
            foreach (var param in section.Parameters)
            {
                param.Id = param.Name;
            }
            return section;
        }

        /// <summary>
        /// Produces a section with one subsection. Its name comes from the settings, and the
        /// new-page flag is read from them by ReportHelper.IsNewPage.
        /// </summary>
        public static ReportSection GetReportSection(PluginData data, SettingsSection settingsSection)
        {
            var reportSection = new ReportSection
            {
                Id = Id,
                Name = settingsSection.GetName(),
                IsNewPdfPage = Process.ReportHelper.IsNewPage(settingsSection),
                SubSections = new List<ReportSubSection>()
            };
            
            reportSection.AddSubSection(GetSubSectionAverages(data, settingsSection));

            return reportSection;
        }

        /// <summary>
        /// Builds the table and messages for the section. GroupForColumns lists three column
        /// indexes in averages mode and two otherwise, matching the headers added below.
        /// </summary>
        private static ReportSubSection GetSubSectionAverages(PluginData data, SettingsSection settingsSection)
        {
            var reportSubSection = new ReportSubSection
            {
                Id = Id,
                Style = TableStyle.WithNumberRow,
                IsColSpan = true,
                GroupForColumns = ReportExt.IsCallFromAverages ? new List<int> { 0, 1, 2 } : new List<int> { 0, 1 },
                IsNumerableMessages = false
            };
            var table = new ReportTable();

            // The as-cast yields null for any other settings type. The null-conditional lookups
            // below then return null names, so no passport rows are written.
            var projectSettings = data.ProjectSettings as ProjectSettings;

            // A deferred query over the live parameter list. It is enumerated twice, by the loop
            // and by the Any check, and keeps the settings order.
            var selectedParameters = settingsSection.Parameters.Where(p => p.IsActive);

            reportSubSection.AddKeyAndSimpleHeader("Parameter", Resources.CommonParameter);

            // The # header goes between Parameter and Value. Every row below adds its number cell
            // in the same position, so headers and cells stay aligned.
            if (ReportExt.IsCallFromAverages)
                reportSubSection.AddKeyAndSimpleHeader("Number", "#");

            reportSubSection.AddKeyAndSimpleHeader("Value", Resources.CommonValue);

            // Single mode reports only the package's current chromatogram. Averages mode reports
            // every chromatogram, sorted by Number so its rows come in numeric order.
            var chromatograms = !ReportExt.IsCallFromAverages
                ? new List<Model.Chromatogram> { data.Package.Chromatogram }
                : data.Package.AllChromatograms.OrderBy(c => c.Number).ToList();

            foreach (var parameter in selectedParameters)
            {
                // In averages mode, Number and UserParams produce no rows here: the number column
                // already shows the number, and user params are expanded below. In single mode
                // every active parameter reaches GetValue, including ones with no case there,
                // which then get an empty value.
                if (!ReportExt.IsCallFromAverages || parameter.Id != SampleInfoNumber && parameter.Id != SampleInfoUserParams)
                {
                    string name = Process.ReportHelper.GetResValue(parameter.Name);
                    // The parameter's Value is passed on as the format string for dates and
                    // numbers.
                    string round = (string)parameter.Value;

                    foreach (var chr in chromatograms)
                    {
                        var cells = new Cells();

                        // Rows are grouped by parameter, and within a parameter one row follows
                        // each chromatogram in the list above.
                        string value = GetValue(parameter, chr, round);

                        cells.AddCell(name, round: "R");
                        if (ReportExt.IsCallFromAverages)
                            cells.AddCell(chr.Number, round: "R");
                        // Only the value cell is passed through Break and keeps whitespace. The
                        // name cell holds a resource string.
                        cells.AddCell(Process.ReportHelper.Break(value), CellStyle.PreserveWhiteSpace, "R");
                        
                        table.Add(cells);
                    }
                }
            }

            // Keys are gathered from every chromatogram in the package, even in single mode. A key
            // found only in other chromatograms still gives a row, with an empty value for the
            // chromatogram being reported.
            if (selectedParameters.Any(p => p.Id == SampleInfoUserParams && p.IsActive))
            {
                var extraKeys = new List<string>();
                foreach (var chromatogram in data.Package.AllChromatograms)
                {
                    var extraKeysList = GetExtraKeys(chromatogram);
                    extraKeys.AddRange(extraKeysList);
                }

                // Distinct removes keys repeated across chromatograms and keeps the first-seen
                // order.
                foreach (string key in extraKeys.Distinct())
                {
                    // A key unknown to the passport fields, or with no project settings, gives a
                    // null name and is left out.
                    string name = projectSettings?.PassportFields?.GetName(key);
                    if (name != null)
                    {
                        foreach (var chr in chromatograms)
                        {
                            var cells = new Cells();
                            // The cell order is name, optional number, then value, the same as the
                            // rows above, so the columns line up with the headers.
                            cells.AddCell(Process.ReportHelper.Break(name), CellStyle.PreserveWhiteSpace, "R");

                            var extra = chr.Extras.FirstOrDefault(e => e.Key == key);
                            // A chromatogram lacking the key, or holding a null value for it,
                            // shows an empty cell.
                            string extraValue = extra?.Value?.ToString() ?? "";
                    
                            if (ReportExt.IsCallFromAverages)
                                cells.AddCell(chr.Number, round: "R");
                            cells.AddCell(extraValue, CellStyle.PreserveWhiteSpace, "R");
                            table.Add(cells);
                        }
                    }
                }
            }
            // Messages come only from the current chromatogram's channels, also in averages mode.
            var messages = new Cells();
            foreach (var channel in data.Package.Chromatogram.Channels)
            {
                if (!string.IsNullOrEmpty(channel.AdditionInfo))
                {
                    // AdditionInfo is split on '|' into content, then optional minimum and maximum
                    // mass. "text" uses the simple format with channel name and content.
                    // "text|10|20" uses the full format with 10 and 20. "text|10" also uses the
                    // full format, with 10 as the minimum and the channel name as the maximum.
                    var split = channel.AdditionInfo.Split('|');
                    string contentString = split[0];
                    string channelName = channel.Name;
                    string massMin = split.Length > 1 ? split[1] : channelName;
                    string massMax = split.Length > 2 ? split[2] : channelName;
                    string additionalInfoChannelSubstractiionInfo = split.Length < 2 ? string.Format(Resources.AdditionalInfoChannelSubstractiionInfoSimple, channelName, contentString) : string.Format(Resources.AdditionalInfoChannelSubstractiionInfo, channelName, massMin, massMax, contentString);
                    messages.AddCell(additionalInfoChannelSubstractiionInfo, CellStyle.PreserveWhiteSpace, "R");
                }
            }
            reportSubSection.Messages = messages;
            reportSubSection.Table = table;
            return reportSubSection;
        }

        /// <summary>
        /// Maps one parameter Id to a chromatogram field and formats it with round where the case
        /// uses it. An Id with no case, such as UserParams or the Common switches, returns the
        /// empty string. Cases reached through a null Sample, UserInfo or Comment return null.
        /// </summary>
        private static string GetValue(Parameter parameter, Model.Chromatogram chromatogram, string round)
        {
            string value = "";
            switch (parameter.Id)
            {
                case SampleInfoApp:
                    // GetEntryAssembly can return null, and the version then stays empty inside
                    // the build text.
                    var assembly = Assembly.GetEntryAssembly();
                    var version = assembly != null ? assembly.GetName().Version.ToString() : "";
                    value = string.Format(Resources.SampleInfoBuild, version);
                    break;
                case SampleInfoAnalyst:
                    value = chromatogram.User;
                    break;
                case SampleInfoEquipment:
                    // global:: qualifies the type because the class name repeats the last part of
                    // its namespace.
                    var instrument = global::Welnovel.Panel.InstrumentInfo.InstrumentInfo.FromString(chromatogram.InstrumentInfoXml);
                    string model = instrument.Model;
                    string sn = instrument.SerialNumber;
                    // Each token in the template is replaced wherever it occurs. With "{Model}
                    // {SN}", the result is the model, a space and the serial number.
                    value = parameter.Value.ToString().Replace("{Model}", model).Replace("{SN}", sn);
                    break;
                case SampleInfoNumber:
                    value = $"{chromatogram.Number}";
                    break;
                case SampleInfoAnalysisDate:
                    // round holds the DateTime format from the settings, "yyyy-MM-dd HH:mm:ss" by
                    // default.
                    value = chromatogram.AnalyseDate.ToString(round) ?? "";
                    break;
                case SampleInfoFile:
                    value = Utils.UnPrefix(chromatogram.Provider);
                    break;
                case SampleInfoMethod:
                    value = chromatogram.Parent;
                    break;
                case SampleInfoSamplingLocation:
                    value = chromatogram.Sample?.SamplingPlace;
                    break;
                case SampleInfoSamplingDate:
                    // Uses a fixed date-only format, not the parameter's Value.
                    value = chromatogram.Sample?.SamplingDate.ToString("yyyy-MM-dd");
                    break;
                case SampleInfoSampleName:
                    value = chromatogram.Sample?.Name;
                    break;
                case SampleInfoVolume:
                    // Formatted with the numeric format in round, for example "F3".
                    value = chromatogram.Sample?.Volume.Value.ToString(round);
                    break;
                case SampleInfoDilution:
                    value = chromatogram.Sample?.Dilution.ToString(round);
                    break;
                case SampleInfoColumn:
                    value = chromatogram.UserInfo?.Column;
                    break;
                case SampleInfoComments:
                    // Carriage returns are dropped and line feeds become <br/>, so "a\r\nb"
                    // becomes "a<br/>b".
                    value = chromatogram.Comment?.Replace("\r", "")
                        .Replace("\n", "<br/>");
                    break;
            }
            return value;
        }

        /// <summary>
        /// Returns the keys of extras in the "Input" group that have a non-null value, excluding
        /// "somePassportField". Duplicates are kept, and the caller removes them across
        /// chromatograms.
        /// </summary>
        private static List<string> GetExtraKeys(Model.Chromatogram chromatogram)
        {
            return chromatogram.Extras
                .Where(e => e.Group == "Input" && e.Key != "somePassportField" && e.Value != null)
                .Select(e => e.Key).ToList();
        }
    }
}
