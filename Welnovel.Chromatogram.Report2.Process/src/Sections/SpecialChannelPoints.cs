/*
 * Lists the raw data points (time and response) of every integrable channel as one report section.
 * GetReportSection reads the OneTable flag and either puts all channels side by side in one table,
 * two columns per channel, or gives each channel its own sub-section and table. In preview, both
 * layouts stop at PreviewLimit rows per table and attach the preview-limit message to each
 * sub-section.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using System;
using Welnovel.Chromatogram.Report2.Process;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Chromatogram.Report2.Properties;

// ReSharper disable once CheckNamespace
namespace Welnovel.Chromatogram.Report2.Sections
{
    using ReportHelper = Welnovel.Chromatogram.Report2.Process.ReportHelper;

    public class SpecialChannelPoints
    {
        public const string Id = "SpecialChannelPoints";
        /// <summary>
        /// A mutable static field; Default copies its current value into the section.
        /// </summary>
        public static int Version = 1;
        private const string OneTable = "ChannelPointsOneTable";
        /// <summary>
        /// Row cap applied only while Report.IsPreview is true.
        /// </summary>
        private const int PreviewLimit = 100;

        public static SettingsSection Default()
        {
            SettingsSection settings = new SettingsSection
            {
                Version = SpecialChannelPoints.Version,
                Id = SpecialChannelPoints.Id,
                Name = SpecialChannelPoints.Id,
                IsActive = true,

                Parameters = new ObservableCollection<Parameter>
                {
                    //по умолчанию данные по каждому каналу помещаются на новую страницу, отключаем
                    new Parameter { Name = "CommonNewPdfPage", IsMovable = false, Value = false },
                    new Parameter { Name = "CommonHideHeader", IsMovable = false, Value = false },

                    new Parameter { Name = OneTable, IsMovable = false, Value = false },
                }
            };

            foreach (Parameter parameter in settings.Parameters)
            {
                parameter.Id = parameter.Name;
            }

            return settings;
        }

        public static ReportSection GetReportSection(PluginData data, SettingsSection sectionSettings)
        {
            ReportSection section = new ReportSection
            {
                Name = sectionSettings.GetName(),
                IsNewPdfPage = ReportHelper.IsNewPage(sectionSettings),
                SubSections = new System.Collections.Generic.List<ReportSubSection>()
            };

            // With OneTable false, as in Default, each channel gets its own table.
            if (ReportHelper.GetValue<bool>(sectionSettings, OneTable))
            {
                AddOneTable(data, section);
            }
            else
            {
                AddSeveralTables(data, section);
            }

            return section;
        }

        private static void AddOneTable(PluginData data, ReportSection reportSection)
        {
            ReportSubSection subSection = new ReportSubSection
            {
                Id = "ChromatogramPoints",
                Name = "",
                Style = TableStyle.ChromatogramPoints,
            };

            // Read once, so the row count, the loop and the message all use the same flag.
            bool IsPreview = Report.IsPreview;
            //Создаем перечень каналов
            //Каждый канал располагаем в двух последовательных колонках (ячейках) таблицы:
            // время, отклик
            Channel[] vccChannels = data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable).ToArray();
            //Формируем таблицу: каждый её ряд содержит данные по всем каналам
            ReportTable newTable = new ReportTable();
            // In preview the row count is fixed at PreviewLimit even if channels are shorter;
            // shorter channels then get blank cells. Outside preview no rows are built when no
            // channel is integrable.
            for (int rowCount = IsPreview ? PreviewLimit : vccChannels.Select(c => c.Samples.Data.Count).DefaultIfEmpty(0).Max(), i = 0; i < rowCount; i++)
            {
                Cells cells = new Cells();
                for (int j = 0; j < vccChannels.Length; j++)
                {
                    Channel channel = vccChannels[j];
                    if (channel.Samples.Data.Count <= i)//в одном из каналов может быть меньше точек
                    {
                        // Two empty right-aligned cells keep later channels in their own column
                        // pair once this channel has run out of points.
                        cells.AddCell("", "R");
                        cells.AddCell("", "R");
                    }
                    else
                    {
                        if (i == 0)//формируем заголовок
                        {
                            // Keys carry the channel index, for example Time0/Responce0 and
                            // Time1/Responce1, so they stay distinct across channels. Headers are
                            // added only while building row 0, and only for channels that have a
                            // point there.
                            subSection.AddKeyAndSimpleHeader(string.Format("Time{0}", j), Resources.ChannelPointsTime);
                            subSection.AddKeyAndSimpleHeader(string.Format("Responce{0}", j), channel.Name + ", " + Resources.CommonMilliVolts);
                        }
                        double fFrequency = channel.Samples.Frequency;
                        // The sample index becomes a time by dividing by Frequency×60 and adding
                        // StartTime. At frequency 10 and StartTime 2, point 30 lands at 2 + 30/600
                        // = 2.05.
                        double fTime = channel.Samples.StartTime + i / (fFrequency * 60.0);
                        cells.AddCell(fTime, "F5");
                        cells.AddCell(channel.Samples.Data[i], "F5");
                    }
                }
                newTable.Add(cells);
            }

            // The preview message is attached whenever preview is on, whether or not any channel
            // was actually cut.
            if (IsPreview)
            {
                Cell cell = new Cell(Resources.ChannelPointsPreviewLimit, CellStyle.Error, "R");
                subSection.Messages = new Cells(cell);
            }

            subSection.Table = newTable;
            reportSection.SubSections.Add(subSection);
        }

        private static void AddSeveralTables(PluginData data, ReportSection reportSection)
        {
            bool IsPreview = Report.IsPreview;
            //Каждый канал распологаем в отдельной таблице:
            foreach (Channel channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable).ToArray())
            {
                // The channel's OriginalId becomes the sub-section Id and its name the caption.
                ReportSubSection subSection = new ReportSubSection
                {
                    Id = channel.OriginalId,
                    Name = channel.Name,
                    Style = TableStyle.ChromatogramPoints,
                };
                subSection.AddKeyAndSimpleHeader("Time", Resources.ChannelPointsTime);
                subSection.AddKeyAndSimpleHeader("Responce", Resources.ChannelPointsResponce);
                double fFrequency = channel.Samples.Frequency;
                double fStartTime = channel.Samples.StartTime;
                int count = 0;
                ReportTable reportTable = new ReportTable();
                foreach (double response in channel.Samples.Data)
                {
                    // In preview the loop ends once 100 points have been added; otherwise every
                    // point is written.
                    if (IsPreview && count >= PreviewLimit) break;
                    // Uses the same time formula as the one-table layout, driven by the running
                    // count instead of a row index.
                    double fTime = fStartTime + count / (fFrequency * 60.0);
                    Cells cells = new Cells();

                    cells.AddCell(fTime, "F5");
                    cells.AddCell(response, "F5");
                    reportTable.Add(cells);
                    count++;
                }
                // As in the one-table layout, the message is attached in every preview, even for
                // channels shorter than the limit.
                if (IsPreview)
                {
                    Cell cell = new Cell(Resources.ChannelPointsPreviewLimit, CellStyle.Error, "R");
                    subSection.Messages = new Cells(cell);
                }

                subSection.Table = reportTable;
                reportSection.AddSubSection(subSection);
            }
        }
    }
}
