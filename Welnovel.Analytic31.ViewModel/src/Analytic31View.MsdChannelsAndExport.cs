/*
 * Renames the MSD channels of older chromatograms into the rule-based naming format, undoes that
 * renaming, and exports search results to a text file or to MS Search. The rename command matches
 * channels of the active chromatogram against the channel-building rules and records each
 * old-to-new name in a map, which is then applied to the MSD channels of every chromatogram in the
 * package. Each rename stores the previous name on the channel first, which the undo command
 * depends on to restore it. The triangle export writes one tab-separated line per search-result
 * triangle, listing its most abundant library masses. The MS Search export sends either the active
 * triangle or the manually built experimental spectrum.
 */
namespace Welnovel.Analytic31.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;

    using Welnovel.A4MSD.ChannelBuilder;
    using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
    using Welnovel.A4MSD.ChannelBuilder.RangeClasses;
    using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
    using Welnovel.A4MSD.ChannelBuilder.Utils;
    using Welnovel.A4MSD.ChannelBuilder.UI;
    using Welnovel.A4MSD.Data;
    using Welnovel.A4MSD.Model;
    using Welnovel.A4MSD.Model.Classes;
    using Welnovel.A4MSD.Model.Classes.Modes;
    using Welnovel.A4MSD.Model.Utils;
    using Welnovel.A4MSD.SearchResult;
    using Welnovel.A4MSD.SearchResult.Common;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Analytic31.CommonClasses.UI;
    using Welnovel.Analytic31.DataProcess;
    using Welnovel.Analytic31.MSD;
    using Welnovel.Analytic31.NIST.Classes;
    using Welnovel.Analytic31.ViewModel.Properties;
    using Utils = Welnovel.Analytic31.CommonClasses.Utils;
    using Welnovel.Analytic31.UserControls.Windows;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;

    public partial class Analytic31View
    {
        /// <summary>
        /// Works on the active chromatogram only to decide new names, then replays the collected
        /// name map on the package's chromatograms; any exception is logged and the rest of the
        /// steps are skipped.
        /// </summary>
        private void MsdOldChannelRenameExecute()
        {
            try
            {
                // Anything other than an explicit Yes, including closing the box, cancels before
                // any channel is touched.
                if (
                    GuiUtils.ShowQuestionMessageBox(
                        Resources.Analytic31View_MsdOldChannelRenameExecute_Вы_точно_хотите_переименовать_каналы_МСД_) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
                
                var chromatogram = ChromatogramPackage.Chromatogram;
                Channel[] channels = chromatogram.Channels.Where(a => a.IsMsdChannel()).ToArray();
                if (!channels.Any())
                {
                    GuiUtils.ShowInformationMessageBox(Resources.Analytic31View_MsdOldChannelRenameExecute_В_хроматограмме_отсутсвуют_МСД_каналы, 5);
                    return;
                }

                // Without a rules definition no new name can be derived, so the command stops
                // here.
                RulesDefinition rulesDefinition = MsdWork.GetRulesDefinition(chromatogram, MsdData);
                if (rulesDefinition == null)
                {
                    GuiUtils.ShowErrorMessageBox(Resources.Analytic31View_MsdOldChannelRenameExecute_Отсутсвуют_правила_создания_МСД_каналов, 5);
                    return;
                }

                // A channel is skipped only when it has already been renamed, its name is in the
                // new format, and it is not an infinity TIC name; infinity TIC names are
                // reprocessed even after an earlier rename.
                channels = channels.Where(a => !a.IsOldMSDRenamed() || !MsdWork.IsNewName(a.Name) || MsdWork.IsInfinityTickName(a.Name)).ToArray();
                if (!channels.Any())
                {
                    GuiUtils.ShowInformationMessageBox(Resources.Analytic31View_MsdOldChannelRenameExecute_Все_каналы_имеют_названия_в_новом_формате, 5);
                    return;
                }

                // Maps each channel's name before a rename to the name it received; later renames
                // of the same channel add a further entry, forming a chain that the final loop
                // follows.
                var dic = new Dictionary<string, string>();

                var analysedChannels = new List<Channel>();
                var countRename = 0;
                // Every rename goes through this delegate so that the name map, the channel and
                // the counter stay in step; a channel renamed twice is counted twice.
                Action<Channel, string> rename = (channel, newName) =>
                {
                    dic[channel.Name] = newName;
                    Rename(channel, newName);
                    countRename++;
                };
                foreach (var channel in channels)
                {
                    // Infinity TIC channels get the TIC range name at once and are passed on to
                    // rule matching only while fewer than two channels have been collected; every
                    // other channel is always passed on.
                    if (MsdWork.IsInfinityTickName(channel.Name))
                    {
                        rename(channel, MsdWork.GetNewNameFromInfinityName(channel.Name, Range.TICName));
                        if (analysedChannels.Count < 2)
                        {
                            analysedChannels.Add(channel);
                        }

                        continue;
                    }

                    analysedChannels.Add(channel);
                }

                if (analysedChannels.Any())
                {
                    channels = analysedChannels.ToArray();
                    List<SegmentPrototype> segments;
                    // The settings are built only so the rule definition can be converted into
                    // builder rules; the segments produced alongside are not used here.
                    A4MSDSettings settings = CreateFakeSettings(channels, out segments);
                    var builderRules = MSDChannelBuilder.ConvertToBuilderRules(rulesDefinition, settings);

                    // Rules of type 3 are matched by component name; rules of type 1 are matched
                    // by mass ranges further down.
                    var chinaRules = builderRules.Where(a => a.RuleType == 3).Cast<ChinaRule>().ToArray();
                    if (chinaRules.Any())
                    {
                        var channelsList = new List<Channel>(channels);
                        foreach (var chinaRule in chinaRules)
                        {
                            string componentName = chinaRule.Component.Name;
                            if (!string.IsNullOrEmpty(componentName))
                            {
                                // For component "X" a channel named "... (X)" matches; only the
                                // first such channel is taken for each rule.
                                var oldEnd = " (" + componentName + ")";
                                var channel = channelsList.FirstOrDefault(a => a.Name.EndsWith(oldEnd));
                                if (channel != null)
                                {
                                    rename(channel, MsdWork.GetName(chinaRule.Id, componentName));
                                    // Removing the matched channel keeps a later rule from
                                    // renaming it again and excludes it from classic-rule matching
                                    // below.
                                    channelsList.Remove(channel);
                                }
                            }
                        }

                        analysedChannels = channelsList;
                        channels = analysedChannels.ToArray();
                    }

                    var classicRules = builderRules.Where(a => a.RuleType == 1).Cast<ClassicRule>().ToArray();
                    if (channels.Any() && classicRules.Any())
                    {
                        foreach (var channel in channels)
                        {
                            // The channel's stored build information is read from its extras as a
                            // Base64-serialized object; a missing entry is requested with a null
                            // default.
                            var channelInfo = Serializer.DeserializeFromBase64String<MsdChannelInfo>(channel.Extras.GetExtraValue("MsdChannelInfo", (string)null));
                            // Classic rules are tried against the channel's mass filter and its
                            // stored mass text; channels with no matching rule keep their name.
                            var newRule = Find(classicRules, channelInfo, channel.Extras.GetExtraValue("MsdMassInfo", string.Empty));
                            if (newRule != null)
                            {
                                rename(channel, MsdWork.GetName(newRule.Id, RangeUtils.ToString(newRule.Ranges)));
                            }
                        }
                    }
                }

                // Other chromatograms are renamed purely by name lookup in the map, so a channel
                // is renamed only if its current name equals an old name met on the active
                // chromatogram.
                foreach (Chromatogram chromatogram1 in ChromatogramPackage.Chromatograms)
                {
                    chromatogram1.ForgetLink();

                    foreach (Channel channel in chromatogram1.Channels.Where(a => a.IsMsdChannel()))
                    {
                        if (dic.ContainsKey(channel.Name))
                        {
                            // A channel renamed twice on the active chromatogram (an infinity TIC
                            // channel that a rule matched later) is followed to its final name.
                            var newName = dic[channel.Name];
                            var steps = 0;
                            // The walk stops at a name with no further entry, at a name mapped to
                            // itself, or after as many steps as the map has entries, so a cycle of
                            // names cannot loop forever.
                            while (dic.ContainsKey(newName) && dic[newName] != newName && steps++ < dic.Count)
                            {
                                newName = dic[newName];
                            }

                            Rename(channel, newName);
                        }
                    }
                }

                // The count includes renames made on the active chromatogram only, not the replays
                // on other chromatograms.
                GuiUtils.ShowInformationMessageBox(string.Format(Resources.Analytic31View_MsdOldChannelRenameExecute_Переименовано__0__каналов, countRename));
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        /// <summary>
        /// Returns null for channels without build info or not built in Classic mode; otherwise it
        /// returns the first rule that matches, checked in the order below.
        /// </summary>
        private static ClassicRule Find(ClassicRule[] rules, MsdChannelInfo msdChannelInfo, string msdMassInfo)
        {
            if (msdChannelInfo == null)
            {
                return null;
            }
            MassFilter massFiter = msdChannelInfo.MassFilter;
            if (massFiter.BuildType != BuildType.Classic)
            {
                return null;
            }
            // A filter with no mass ranges is taken as full-range and matches the first rule whose
            // single range is infinite at both ends.
            if (!massFiter.Ranges.Any())
            {
                return rules.FirstOrDefault(a => a.Ranges.Length == 1 && double.IsInfinity(a.Ranges[0].Start) && double.IsInfinity(a.Ranges[0].End));
            }

            // The stored mass text is compared as a string first; only when that gives nothing are
            // the numeric ranges compared.
            msdMassInfo = Prepare(msdMassInfo);
            if (!string.IsNullOrEmpty(msdMassInfo))
            {
                // Relies on the normalized text having the same form as the text produced from the
                // rule's ranges.
                var find = rules.FirstOrDefault(a => RangeUtils.ToString(a.Ranges) == msdMassInfo);
                if (find != null)
                {
                    return find;
                }
            }
            return rules.FirstOrDefault(a => IsEqual(a.Ranges, massFiter.Ranges));
        }

        /// <summary>
        /// Normalizes a comma-separated mass list into ascending, space-separated invariant
        /// numbers: "69, 28,44" becomes "28 44 69". Text containing a dash is taken as already in
        /// range form and returned unchanged.
        /// </summary>
        private static string Prepare(string msdMassInfo)
        {
            try
            {
                if (msdMassInfo.Contains("-"))
                {
                    return msdMassInfo;
                }
                var masses = msdMassInfo.Split(new[] { ',' }).Select(a => a.Trim().ToDouble()).OrderBy(a => a).ToArray();
                return string.Join(" ", masses.Select(a => a.ToString(CultureInfo.InvariantCulture)));
            }
            catch (Exception ex)
            {
                // On a parse error the input is returned as it is, so the caller's string
                // comparison simply fails and it falls back to range comparison.
                StaticLog.Log(ex, true);
                return msdMassInfo;
            }
        }

        /// <summary>
        /// Requires equal counts, then that each mass range finds some range with the same start
        /// and end; order is not significant.
        /// </summary>
        private static bool IsEqual(Range[] ranges, List<MassRange> massRanges)
        {
            if (massRanges.Count != ranges.Length)
            {
                return false;
            }

            foreach (var massRange in massRanges)
            {
                if (ranges.FirstOrDefault(a => IsSame(a.Start, massRange.StartMass) && IsSame(a.End, massRange.EndMass)) == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Two values count as equal when they differ by less than 1e-6, e.g. 50.0000005 and 50.
        /// Two infinities never pass, because their difference is NaN and NaN compares false.
        /// </summary>
        private static bool IsSame(double val1, double val2)
        {
            const double eps = 0.000001;
            return Math.Abs(val1 - val2) < eps;
        }

        /// <summary>
        /// The old name must be stored before the assignment; reversing these two lines would store
        /// the new name and make undo a no-op.
        /// </summary>
        private static void Rename(Channel channel, string newName)
        {
            channel.StoreOldMSDName();
            channel.Name = newName;
        }

        public IAnalytic31Command MsdOldChannelRenameUndo { get; private set; }

        /// <summary>
        /// Restores names on all chromatograms of the package, including those renamed through the
        /// name map; errors are logged, not shown.
        /// </summary>
        private void MsdOldChannelRenameUndoExecute()
        {
            try
            {
                foreach (Chromatogram chromatogram in ChromatogramPackage.AllChromatograms)
                {
                    foreach (Channel channel in chromatogram.Channels.Where(a => a.IsMsdChannel()))
                    {
                        channel.RestoreOldMSDName();
                    }
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        /// <summary>
        /// Используется только для старых данных при переименовании каналов. 
        /// Не используется для расчета!!!!!!!!
        /// </summary>
        internal A4MSDSettings CreateFakeSettings(Channel[] channels, out List<SegmentPrototype> segments)
        {
            A4MSDSettings settings = MSDSettingsHelper.DefaultSettings();
            segments = new List<SegmentPrototype>();
            // Ordering by start time lets channels of one segment sit next to each other, so a
            // segment is only ever extended by the channel that follows it.
            Channel[] orderChannels = channels.OrderBy(a => a.Samples.StartTime).ToArray();
            SegmentPrototype currentSegment = null;

            foreach (Channel channel in orderChannels)
            {
                // A channel that does not belong to the current segment closes it and opens a new
                // one; a segment is never reopened once closed.
                if (currentSegment != null && !currentSegment.IsSegmentChannel(channel))
                {
                    currentSegment = null;
                }

                if (currentSegment == null)
                {
                    currentSegment = new SegmentPrototype();
                    segments.Add(currentSegment);
                }

                currentSegment.AddChannel(channel);
            }

            // Only the classic mode section is filled in, with one segment per prototype starting
            // at that prototype's start time.
            settings.ModeType = 1;
            ClassicMode cm = settings.ClassicMode;
            var listSegment = new List<Segment>();
            foreach (var segment in segments)
            {
                var seg = new Segment() { BeginTime = segment.StartTime };
                listSegment.Add(seg);
                var listScans = new List<SetupScan>();
                // Each scan of a prototype becomes a setup scan with one fixed elementary scan;
                // these values are placeholders and only the number of scans per segment follows
                // the channels.
                foreach (var scan in segment.Scans)
                {
                    listScans.Add(new SetupScan()
                    {
                        Type = 2,
                        ElementaryScans = new[]
                        {
                            new ElementaryScan()
                            {
                                Mass = 50.0,
                                MassOrSimWidth = 300.0,
                                ScanLength = 0.1
                            }
                        }
                    });
                }

                seg.Scans = listScans.ToArray();
            }

            cm.Segments = listSegment.ToArray();
            return settings;
        }

        /// <summary>
        /// Автоопределение спектров.
        /// </summary>
        public IAnalytic31Command AutoSearch { get; private set; }

        public IAnalytic31Command ExportTriangles { get; private set; }

        /// <summary>
        /// Remembers the folder of the last triangle export so the next save dialog opens there.
        /// </summary>
        [Localizable(false)]
        public string ExportTrianglePath { get; set; }

        /// <summary>
        /// Nothing happens when there is no search result or it has no triangle list; the width and
        /// ion count come from the export dialog and are applied to every line.
        /// </summary>
        public void ExportTrianglesExecuted(object a)
        {
            try
            {
                MSDSearchResult searchResult = MSDSearchResult;
                if (searchResult == null)
                {
                    return;
                }
                List<Triangle> triangles = searchResult.Triangles;
                if (triangles == null)
                {
                    return;
                }

                var window = new WindowExportPanelMode();
                GuiUtils.SetupWindow(window, null, true);
                if (GuiUtils.ShowDialog(window, true) == true)
                {
                    double widthRange = window.WindowWidth;
                    int countIons = window.CountIons;

                    var param = new SystemDialogParam()
                        {
                            InitialDirectory = CorrectPath(ExportTrianglePath, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory))
                        };
                    param.Filter = MakeFilter(new[] { TXT }, new[] { Resources.Analytic31View_ExportTrianglesExecuted_Текстовые_файлы_режима_панели });
                    var dlgResult = GuiUtils.ShowSaveFileDialog(null, param);
                    if (dlgResult == null)
                    {
                        return;
                    }
                    if (dlgResult.Result == true)
                    {
                        ExportTrianglePath = Path.GetDirectoryName(dlgResult.FileName);
                        // The file is overwritten, not appended, and written as UTF-8.
                        using (var writer = new StreamWriter(dlgResult.FileName, false, Encoding.UTF8))
                        {
                            foreach (Triangle triangle in triangles)
                            {
                                // Each line holds the candidate name, reference time, window width
                                // and a semicolon-separated mass list, tab-separated and formatted
                                // with the invariant culture so decimal points do not depend on
                                // the user's locale.
                                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}\t{3}", triangle.Candidate.Name.Name, triangle.ReperTime, widthRange, GetMasses(triangle, countIons)));
                            }
                        }

                        Utils.ShowFile(dlgResult.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        /// <summary>
        /// Looks up the candidate's library spectrum by its ID; if the lookup fails, no masses are
        /// written for that triangle.
        /// </summary>
        private string GetMasses(Triangle triangle, int count)
        {
            uint[] massesX = null;
            uint[] massesY = null;


            NISTFoundSpectr foundSpectr = Common.GetLibrarySpectr(triangle.Candidate.ID);
            if (foundSpectr != null && foundSpectr.IsSucceded)
            {
                massesX = foundSpectr.mass;
                massesY = foundSpectr.abund;
            }
            
            uint[] masses = GetMasses(massesX, massesY, count);
            var sb = new StringBuilder();
            foreach (uint mass in masses)
            {
                sb.Append(string.Format("{0};", mass));
            }
            // Strips the trailing semicolon, so "41;43;" becomes "41;43"; results of two
            // characters or fewer, including an empty list, come back as an empty string.
            if (sb.Length <= 2)
            {
                return string.Empty;
            }
            return sb.ToString(0, sb.Length - 1);
        }
        
        /// <summary>
        /// Pairs masses with abundances up to the shorter array and keeps the count most abundant
        /// masses. With masses 41, 43, 57, abundances 300, 999, 500 and count 2, the result is 43,
        /// 57.
        /// </summary>
        private uint[] GetMasses(uint[] x, uint[] y, int count)
        {
            if (x == null || y == null)
            {
                return new uint[0];
            }
            var points = new List<PointD>();
            int pointCount = Math.Min(x.Length, y.Length);
            for (int i = 0; i < pointCount; i++)
            {
                points.Add(new PointD(x[i], y[i]));
            }

            pointCount = Math.Min(count, pointCount);

            // The sort is stable, so masses with equal abundance keep their library order; a count
            // of zero or less gives an empty result.
            return points.OrderByDescending(a => a.Y).Take(pointCount).Select(a => (uint)a.X).ToArray();
        }

        /// <summary>
        /// Отсылка информации о начале спектра в базу. Режим Эксперемент.
        /// </summary>
        public IAnalytic31Command ExportToMSSearchExperimental { get; private set; }

        /// <summary>
        /// Отсылка информации о начале спектра в МС-поиск.
        /// </summary>
        public IAnalytic31Command ExportToMSSearch { get; private set; }

        /// <summary>
        /// Sends the spectrum to MS Search under the chromatogram's short name; when the parameter
        /// is the experimental view type, the manual final spectrum replaces the active triangle.
        /// </summary>
        public void ExportToMSSearchExecuted(object a, bool isDouble)
        {
            try
            {
                if (!CheckNistInitialization(true))
                {
                    return;
                }

                double[] dataX = null;
                double[] dataY = null;
                Triangle triangle = ActiveTriangle;
                if (ViewType.Experimental.Equals(a))
                {
                    SpectrResult spectr = Manual.GetFinalSpectr();
                    triangle = new Triangle();
                    triangle.SetSpectr(spectr.Points);

                    // In the double variant the spectrum points are copied unchanged, so
                    // fractional X and Y values are sent as they are rather than taken from the
                    // triangle's mass and abundance arrays.
                    if (isDouble)
                    {
                        dataX = new double[spectr.Points.Count];
                        dataY = new double[spectr.Points.Count];
                        for (int i = 0; i < spectr.Points.Count; i++)
                        {
                            dataX[i] = spectr.Points[i].X;
                            dataY[i] = spectr.Points[i].Y;
                        }
                    }
                }

                if (triangle != null)
                {
                    // Otherwise the triangle's integer masses and abundances are widened to
                    // doubles; for a null parameter this is the active triangle, and nothing is
                    // sent when there is none.
                    if (dataX == null)
                    {
                        dataX = triangle.Masses.Select(m => (double)m).ToArray();
                        dataY = triangle.Abound.Select(m => (double)m).ToArray();
                    }

                    var result = _nist.ExportToMSSearch(ProjectProvider.GetShortName(ChromatogramName), SpectrResultInfo.GetText(triangle.Info), dataX, dataY);
                    if (result == ExportResult.NotFound)
                    {
                        // Only the NotFound result is reported to the user; other results pass
                        // silently.
                        GuiUtils.ShowErrorMessageBox(Resources.Analytic31View_ExportToMSSearchExecuted_MS_Search_не_найден);
                    }
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        /// <summary>
        /// A null parameter enables the command only when there is an active triangle; any other
        /// parameter must be the experimental view type, and the manual spectrum source must exist.
        /// </summary>
        public bool ExportToMSSearchCanExecute(object a)
        {
            if (a == null)
            {
                return ActiveTriangle != null;
            }
            return a.Equals(ViewType.Experimental) && Manual != null;
        }

        /// <summary>
        /// Открытие дополнительной информации об компоненте NIST.
        /// </summary>
        public IAnalytic31Command ShowNISTDetailWindow { get; private set; }

        /// <summary>
        /// Присваивает с ответствующему копоненту хроматограммы имя кандидата NIST.
        /// </summary>
        public IAnalytic31Command CandidateToPeakName { get; private set; }
    }
}
