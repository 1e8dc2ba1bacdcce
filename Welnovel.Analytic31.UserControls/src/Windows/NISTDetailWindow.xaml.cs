/*
 * A WPF window that shows the details of one selected library candidate as formatted text in a
 * flow document, next to a synchro graph. When the DataContext changes, the window rebinds its
 * NISTDataBind helper and binds SelectedNISTComponent to the context's property of the same name.
 * Each change of that dependency property rebuilds the text through UpdateInfo, which clears the
 * first paragraph of `info` and appends caption and value span pairs. Most fields are written only
 * when the AdvancedInfo delegate is set and returns a non-null result. Separate helpers format CAS
 * numbers, other-database bit flags, subscripted formulas, largest peaks, retention index records
 * and simple bold or italic markup.
 */
namespace Welnovel.Analytic31.UserControls.Windows
{
    using static Welnovel.Analytic31.UserControls.Classes.UserControlClasses;
    using CommonClasses;
    using CommonClasses.UI;
    using Controls.DownControls.MSDQuality;
    using Microsoft.Win32;
    using A4MSD.SearchResult.Common;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Documents = System.Windows.Documents;
    using FontFamily = System.Windows.Media.FontFamily;
    using Utils = Welnovel.Analytic31.CommonClasses.Utils;

    public partial class NISTDetailWindow : IDisposable
    {
        /// <summary>
        /// Created once per window. Its Changed event moves the graph's mass range, and DataContext
        /// changes feed it through Bind.
        /// </summary>
        private readonly NISTDataBind _nistDataBind = new NISTDataBind();
        /// <summary>
        /// Cache for FlowDocumentFontFamily; it stays null until the getter first runs.
        /// </summary>
        private FontFamily _flowDocumentFontFamily;

        /// <summary>
        /// Built lazily on first use and then cached, so every span and run gets the same instance.
        /// If building the "Courier" family throws, the window's own FontFamily is stored instead
        /// and is never retried.
        /// </summary>
        public FontFamily FlowDocumentFontFamily
        {
            get
            {
                if (_flowDocumentFontFamily != null)
                {
                    return _flowDocumentFontFamily;
                }

                try
                {
                    _flowDocumentFontFamily = new FontFamily("Courier");
                }
                catch (Exception)
                {
                    _flowDocumentFontFamily = FontFamily;
                }

                return _flowDocumentFontFamily;
            }
        }

        /// <summary>
        /// Callback that supplies the extra data for a component. While it is null, UpdateInfo
        /// writes only the name and library lines.
        /// </summary>
        public AdvancedInfoDelegate AdvancedInfo { get; set; }

        /// <summary>
        /// Text written wherever a value is missing: CAS 0, NIST number 0, no synonyms, no other
        /// databases. It is a public static field, so assigning it changes the output of every
        /// window.
        /// </summary>
        public static string No = "-";

        public NISTDetailWindow()
        {
            InitializeComponent();

            // The binding to SelectedNISTComponent is set up in this handler, so the window shows
            // nothing until a DataContext is assigned.
            DataContextChanged += NISTDetailWindowDataContextChanged;

            // The Closing handler never sets e.Cancel, so closing always goes ahead.
            Closing += NISTDetailWindow_Closing;

            // When the bound search result changes, the graph's axis is set to that result's
            // StartMass..EndMass. A null result leaves the previous range in place.
            _nistDataBind.Changed += (o, s) =>
            {
                var res = _nistDataBind.MSDSearchResult;
                if (res == null)
                {
                    return;
                }

                synchroGraph.SetupMinMax(res.StartMass, res.EndMass);
            };
        }

        /// <summary>
        /// On close, asks UniversalStorage to update its store for the grid splitter position key.
        /// </summary>
        private void NISTDetailWindow_Closing(object sender, CancelEventArgs e)
        {
            Welnovel.Analytic31.CommonClasses.Storage.UniversalStorage.UpdateStoreStartWith("NistDetailWindowGridSplitterPos");
        }

        /// <summary>
        /// Returns null when no delegate is set. Otherwise it returns whatever the delegate
        /// returns, which can itself be null.
        /// </summary>
        private NISTAdvancedInfo GetAdvancedInfo(NISTComponent component)
        {
            // The delegate is copied to a local first, so a concurrent Dispose setting
            // AdvancedInfo to null cannot slip in between the check and the call.
            var advancedInfo = AdvancedInfo;

            if (advancedInfo == null)
            {
                return null;
            }

            return advancedInfo.Invoke(component);
        }

        private void NISTDetailWindowDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _nistDataBind.Bind(DataContext);

            // The Source is set explicitly to the new DataContext. Setting a new binding replaces
            // the old one, so the property follows only the current context.
            var binding = new Binding("SelectedNISTComponent") { Source = DataContext };

            // This binding is what drives UpdateInfo: every new value of the context's
            // SelectedNISTComponent reaches SelectedNISTComponentChanged.
            BindingOperations.SetBinding(this, SelectedNISTComponentProperty, binding);
        }

        /// <summary>
        /// Default is null. WPF runs the changed callback only when the effective value actually
        /// changes, so assigning the same wrapper again does not rebuild the text.
        /// </summary>
        public static readonly DependencyProperty SelectedNISTComponentProperty =
            DependencyProperty.Register(
                "SelectedNISTComponent",
                typeof(NISTWrapper),
                typeof(NISTDetailWindow),
                new PropertyMetadata(null, SelectedNISTComponentChanged));

        private static void SelectedNISTComponentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NISTDetailWindow)d).OnSelectedNISTComponentChanged();
        }

        /// <summary>
        /// Usually set through the binding made in the DataContext handler, but direct assignment
        /// also triggers UpdateInfo.
        /// </summary>
        public NISTWrapper SelectedNISTComponent
        {
            get
            {
                return (NISTWrapper)GetValue(SelectedNISTComponentProperty);
            }
            set
            {
                SetValue(SelectedNISTComponentProperty, value);
            }
        }

        private void OnSelectedNISTComponentChanged()
        {
            UpdateInfo();
        }

        /// <summary>
        /// Pass-through to the graph control, so getting and setting act on synchroGraph's own
        /// settings object.
        /// </summary>
        public SynchroGraphSettings SynchroGraphSettings
        {
            get
            {
                return synchroGraph.SynchroGraphSettings;
            }
            set
            {
                synchroGraph.SynchroGraphSettings = value;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "Hard to fix")]
        private void UpdateInfo()
        {
            // Assumes the document's first block is a Paragraph. A different block type fails the
            // cast, and a document with no blocks gives null here.
            var infoDocument = (Paragraph)info.Document.Blocks.FirstBlock;
            var inlines = infoDocument.Inlines;
            // Cleared before the null check, so deselecting a candidate leaves an empty paragraph
            // rather than the previous candidate's text.
            inlines.Clear();

            var nistComponent = SelectedNISTComponent;
            if (nistComponent == null)
            {
                Title = Properties.Resources.NISTDetailWindow_UpdateInfo_Кандидат_не_выбран_;
                return;
            }

            var component = nistComponent.Component;
            // The title formats component.Name itself, while the first text line below uses its
            // Name property.
            Title = String.Format(Properties.Resources.NISTDetailWindow_UpdateInfo_Спектр_из_библиотеки___0_, component.Name);

            AddTextLine(inlines, Properties.Resources.NISTDetailWindow_UpdateInfo_Название, component.Name.Name);

            // Fetched once and reused by both advanced blocks. The blocks are split so that the
            // Library line falls between the ID line and the other-database line.
            var advancedInfo = GetAdvancedInfo(component);
            if (advancedInfo != null)
            {
                NISTAdvancedInfo info1 = advancedInfo;

                // Uses the span overload so the formula can carry subscripted digit runs from
                // ToSpanFormula.
                AddTextLine(
                    inlines,
                    ToSpanCaption(Properties.Resources.NISTDetailWindow_UpdateInfo_Формула),
                    ToSpanFormula(info1.Formula));

                AddTextLine(
                    inlines,
                    Properties.Resources.NISTDetailWindow_UpdateInfo_Молекулярная_масса,
                    info1.MolecularMass.ToString(CultureInfo.InvariantCulture));

                AddTextLine(
                    inlines,
                    Properties.Resources.NISTDetailWindow_UpdateInfo_CAS_,
                    CasNumberToString(info1.CasNo));

                // A NIST number of 0 counts as missing and prints No. An ID of 0 is still printed
                // as "0".
                AddTextLine(
                    inlines,
                    Properties.Resources.NISTDetailWindow_UpdateInfo_NIST_,
                    info1.NistNo == 0 ? No : info1.NistNo.ToString(CultureInfo.InvariantCulture));

                AddTextLine(
                    inlines,
                    Properties.Resources.NISTDetailWindow_UpdateInfo_ID_,
                    info1.IDNo.ToString(CultureInfo.InvariantCulture));
            }

            AddTextLine(inlines, Properties.Resources.NISTDetailWindow_UpdateInfo_Библиотека, component.Library);

            if (advancedInfo != null)
            {
                NISTAdvancedInfo info1 = advancedInfo;

                AddTextLine(
                    inlines,
                    Properties.Resources.NISTDetailWindow_UpdateInfo_Другие_базы_данных,
                    InterpBitStringOtherDbs(info1.OtherLibs));

                AddTextLine(inlines, Properties.Resources.NISTDetailWindow_UpdateInfo_Комментарии, info1.Contributor);

                // Each tag key is turned into a caption by GetDescForTag. Key 18 gives an empty
                // caption, so its line still appears, with just ":" before the value.
                foreach (var item in info1.TagInfo)
                {
                    AddTextLine(inlines, GetDescForTag(item.Key), item.Value);
                }

                WriteLargestPeaks(inlines, info1.LargestPeaks);

                var synonyms = info1.Synonyms;

                // An empty array prints one line with No. Otherwise a header line is written with
                // an empty value, followed by one numbered line per synonym.
                if (synonyms.Length == 0)
                {
                    AddTextLine(inlines, Properties.Resources.NISTDetailWindow_UpdateInfo_Синонимы, No);
                }
                else
                {
                    AddTextLine(inlines, Properties.Resources.NISTDetailWindow_UpdateInfo_Синонимы, string.Empty);

                    var number = 0;
                    foreach (string synonym in synonyms)
                    {
                        var span = CreateSpan();
                        span.Inlines.Add(" " + synonym + Environment.NewLine);
                        // The numbers start at 1, are not underlined and end with "." rather than
                        // ":". For synonyms ["a", "b"] the output is "1." " a" then "2." " b",
                        // each on its own line.
                        AddTextLine(inlines, ToSpanCaption((++number).ToString(CultureInfo.InvariantCulture), false, "."), span);
                    }
                }

                WriteRIInfo(inlines, info1.RiInfo);
            }
        }

        /// <summary>
        /// Maps tag codes 0 to 23 to localized captions. Any other code, including negatives,
        /// returns the unknown-tag caption.
        /// </summary>
        private static string GetDescForTag(int codeNum)
        {
            switch (codeNum)
            {
                case 0:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Spectrum_type_;
                case 1:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Compound_type_;
                case 2:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Ion_name_;
                case 3:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Precursor_type_;
                case 4:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Precursor_m_z_;
                case 5:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Collision_energy_;
                case 6:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Instrument_type_;
                case 7:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Instrument_;
                case 8:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Special_fragmentation_;
                case 9:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Sample_inlet_;
                case 10:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Ionization_;
                case 11:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Ion_mode_;
                case 12:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Collision_gas_;
                case 13:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Pressure_;
                case 14:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Mass_range_;
                case 15:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Maximum_intensity_;
                case 16:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Cone_voltage_;
                case 17:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_AUX_;
                case 18:
                    return string.Empty; // Не выводим, должно быть прекрасно видно в графике
                case 19:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Ion_Formula_;
                case 20:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Ion_MW_;
                case 21:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Charge_;
                case 22:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Salt_;
                case 23:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_Known_impurity_;
                default:
                    return Properties.Resources.NISTDetailWindow_GetDescForTag_unknowntag;
            }
        }

        [Localizable(false)]
        [SuppressMessage("Microsoft.Globalization", "CA1302")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "Нужна самая простая реализация")]
        private void WriteLargestPeaks(InlineCollection col, List<PointD> peaks)
        {
            // An empty list writes nothing, not even the header line.
            if (peaks.Count == 0)
            {
                return;
            }

            // The header carries the peak count and an empty value, so it ends the line and the
            // peaks start below it.
            AddTextLine(
                col,
                string.Format(Properties.Resources.NISTDetailWindow_WriteLargestPeaks__0__наибольших_пиков, peaks.Count),
                string.Empty);
            // No newline is added per peak, so all peaks flow one after another on the same
            // wrapped line. Each peak is a tab, then X in red, a non-breaking tab, Y in green, a
            // non-breaking space and "|".
            foreach (PointD matrixPoint in peaks)
            {
                Span span = CreateSpan();

                var run = new Documents.Run(string.Format("\t{0}{1}", To3String(matrixPoint.X), Utils.NBTAB))
                              {
                                  FontFamily = FlowDocumentFontFamily,
                                  Foreground = Brushes.Red
                              };
                span.Inlines.Add(run);

                run = new Documents.Run(string.Format("{0}", To3String(matrixPoint.Y)))
                          {
                              FontFamily = FlowDocumentFontFamily,
                              Foreground = Brushes.Green
                          };
                span.Inlines.Add(run);

                run = new Documents.Run(string.Format("{0}|", Utils.NBSP))
                          {
                              FontFamily = FlowDocumentFontFamily
                          };
                span.Inlines.Add(run);

                col.Add(span);
            }

            // This single newline closes the peak block, so the next caption starts on a fresh
            // line.
            col.Add(Environment.NewLine);
        }

        /// <summary>
        /// Left-pads a number's invariant text with two non-breaking spaces for each character it
        /// is short of three. For example, 7 becomes four NBSPs plus "7", 43 becomes two NBSPs plus
        /// "43", and 120 or 7.5 is left unchanged. Longer values are never cut.
        /// </summary>
        private string To3String(double value)
        {
            var str = value.ToString(CultureInfo.InvariantCulture);
            var res = string.Empty;

            for (var i = str.Length; i < 3; i++)
            {
                res += string.Concat(Utils.NBSP, Utils.NBSP);
            }

            res += str;

            return res;
        }

        [Localizable(false)]
        [SuppressMessage("Microsoft.Globalization", "CA1305")]
        [SuppressMessage("Microsoft.Globalization", "CA1303")]
        public static string CasNumberToString(int num)
        {
            if (num == 0)
            {
                return No;
            }

            if (num >= 1000)
            {
                return num.ToString("#######-##-#");
            }

            return string.Format("0-{0}", num.ToString("##-#"));
        }

        /// <summary>
        /// this will turn a bit string of databases to a list of databases containing the bits
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "Трудно исправить")]
        private static string InterpBitStringOtherDbs(int otherDbs)
        {
            var otherLibs = new StringBuilder();

            if ((otherDbs & 0x1) != 0)
            {
                otherLibs.Append(Properties.Resources.NISTDetailWindow_InterpBitStringOtherDbs_Fine__);
            }

            if ((otherDbs & 0x2) != 0)
            {
                otherLibs.Append(Properties.Resources.NISTDetailWindow_InterpBitStringOtherDbs_TSCA__);
            }

            if ((otherDbs & 0x4) != 0)
            {
                otherLibs.Append(Properties.Resources.NISTDetailWindow_InterpBitStringOtherDbs_RTECS__);
            }

            if ((otherDbs & 0x8) != 0)
            {
                otherLibs.Append(Properties.Resources.NISTDetailWindow_InterpBitStringOtherDbs_EPA__);
            }

            if ((otherDbs & 0x10) != 0)
            {
                otherLibs.Append(Properties.Resources.NISTDetailWindow_InterpBitStringOtherDbs_USP__);
            }

            if ((otherDbs & 0x20) != 0)
            {
                otherLibs.Append(Properties.Resources.NISTDetailWindow_InterpBitStringOtherDbs_HODOC__);
            }

            if ((otherDbs & 0x40) != 0)
            {
                otherLibs.Append(Properties.Resources.NISTDetailWindow_InterpBitStringOtherDbs_NIH__);
            }

            if ((otherDbs & 0x80) != 0)
            {
                otherLibs.Append(Properties.Resources.NISTDetailWindow_InterpBitStringOtherDbs_EINECS__);
            }

            if ((otherDbs & 0x100) != 0)
            {
                otherLibs.Append(Properties.Resources.NISTDetailWindow_InterpBitStringOtherDbs_IR__);
            }

            if (otherLibs.Length > 0)
            {
                return otherLibs.ToString(0, otherLibs.Length - 2);
            }

            return No;
        }

        /// <summary>
        /// Every span in the document starts from the global GUI font size and the cached font
        /// family. Callers override the size or colour afterwards where needed.
        /// </summary>
        private Span CreateSpan()
        {
            return new Span
            {
                FontSize = Gui.FontSize,
                FontFamily = FlowDocumentFontFamily
            };
        }

        /// <summary>
        /// Two points below the GUI size; used for the subscript runs in formulas.
        /// </summary>
        private static double GetSmallFontSize()
        {
            return Gui.FontSize - 2d;
        }

        /// <summary>
        /// The value gets a leading space and a trailing newline, so each call produces exactly one
        /// line in the form "caption: value".
        /// </summary>
        private void AddTextLine(InlineCollection col, string caption, string value)
        {
            var span = CreateSpan();
            span.Inlines.Add(" " + value + Environment.NewLine);
            AddTextLine(col, ToSpanCaption(caption), span);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "Трудно исправить")]
        private Span ToSpanCaption(string caption, bool underLine = true, string delimiter = ":")
        {
            var span = CreateSpan();

            span.Foreground = Brushes.Blue;

            if (underLine)
            {
                span.TextDecorations = TextDecorations.Underline;
            }

            span.Inlines.Add(caption + delimiter);

            return span;
        }

        /// <summary>
        /// Adds the two spans back to back with no separator of its own. Any spacing and line
        /// ending must already be inside the value span.
        /// </summary>
        private static void AddTextLine(InlineCollection col, Span caption, Span value)
        {
            col.Add(caption);
            col.Add(value);
        }

        /// <summary>
        /// Splits the formula into alternating runs of letters and non-letters. Letter runs are
        /// shown at normal size, and non-letter runs are shown as smaller subscripts. Null or empty
        /// text yields only a newline.
        /// </summary>
        private Span ToSpanFormula(string text)
        {
            var span = CreateSpan();


            if (!string.IsNullOrEmpty(text))
            {
                span.Inlines.Add(" ");

                // True while the pending text is letters and false while it is non-letters. The
                // initial true means that a leading digit first flushes an empty normal span.
                bool isCurrentNumber = true;

                string currentString = string.Empty;

                // Trace for "C6H12O": "C" goes out as a normal span, "6" as a subscript, "H"
                // normal, "12" subscript, and the final "O" is flushed after the loop as normal.
                foreach (var ch in text)
                {
                    if (char.IsLetter(ch))
                    {
                        if (isCurrentNumber)
                        {
                            currentString += ch;
                            continue;
                        }

                        // Reaching this point means a letter follows a non-letter run, so the
                        // collected run is emitted as a subscript.
                        var spanCurrent = CreateSpan();
                        spanCurrent.BaselineAlignment = BaselineAlignment.Subscript;
                        spanCurrent.FontSize = GetSmallFontSize();
                        spanCurrent.Inlines.Add(currentString);
                        span.Inlines.Add(spanCurrent);

                        currentString = string.Empty;
                        currentString += ch;
                        isCurrentNumber = true;
                    }
                    else
                    {
                        // A non-letter right after letters ends the letter run; it is emitted at
                        // normal size.
                        if (isCurrentNumber)
                        {
                            // ReSharper disable LocalizableElement
                            var spanCurrent = CreateSpan();
                            // ReSharper restore LocalizableElement
                            spanCurrent.Inlines.Add(currentString);
                            span.Inlines.Add(spanCurrent);

                            currentString = string.Empty;
                            currentString += ch;
                            isCurrentNumber = false;
                        }
                        else
                        {
                            currentString += ch;
                        }
                    }
                }

                // Whatever is still collected after the last character is flushed here, styled as
                // a subscript only if it is a non-letter run.
                var tailSpan = CreateSpan();

                if (!isCurrentNumber)
                {
                    tailSpan.BaselineAlignment = BaselineAlignment.Subscript;
                    tailSpan.FontSize = GetSmallFontSize();
                }

                tailSpan.Inlines.Add(currentString);
                span.Inlines.Add(tailSpan);
            }

            span.Inlines.Add(Environment.NewLine);

            return span;
        }

        /// <summary>
        /// A null RIInfo writes nothing. The estimated index block and the list of recorded indices
        /// are each written only when present.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "Трудно исправить")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "Трудно исправить")]
        private void WriteRIInfo(InlineCollection col, RIInfo riInfo)
        {
            if (riInfo == null)
            {
                return;
            }

            if (riInfo.RetentionIndex != null)
            {
                var val = riInfo.RetentionIndex;
                AddTextLine(col, string.Format(Properties.Resources.NISTDetailWindow_WriteRIInfo__0_Estimated_non_polar_retention_index__n_alkane_scale_, Environment.NewLine), string.Empty);
                var span = CreateSpan();
                // The value and both confidence errors are rounded to whole numbers with midpoint
                // away from zero, so 1234.5 becomes 1235 rather than banker's rounding's 1234.
                span.Inlines.Add(string.Format(Properties.Resources.NISTDetailWindow_WriteRIInfo_Value___0__iu_4_Confidence_interval___1_____2__50____3__95___iu_4_,
                    Math.Round(val.Value, MidpointRounding.AwayFromZero),
                    val.ClassName,
                    Math.Round(val.ClassError, MidpointRounding.AwayFromZero),
                    Math.Round(val.ClassError95, MidpointRounding.AwayFromZero),
                    Environment.NewLine));
                col.Add(span);

            }

            // Records are numbered from 1 with a blue run. Each record's fields go into its own
            // span, one field per line, and a blank line follows each record.
            if (riInfo.RiRecs.Any())
            {
                AddTextLine(col, string.Format(Properties.Resources.NISTDetailWindow_WriteRIInfo__0_Retention_index, Environment.NewLine), string.Empty);
                var number = 0;
                foreach (var item in riInfo.RiRecs)
                {
                    var span = CreateSpan();

                    var run = new Documents.Run(string.Format("{0}.", ++number))
                    {
                        FontFamily = FlowDocumentFontFamily,
                        Foreground = Brushes.Blue
                    };

                    span.Inlines.Add(run);
                    span.Inlines.Add(string.Format(Properties.Resources.NISTDetailWindow_WriteRIInfo_Value___0__iu_1_, item.Value, Environment.NewLine));


                    // Any field that is null or empty is skipped by AddStrToBlock, so a record
                    // shows only the fields that have data.
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_ColumnType, item.ColumnType);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_ColumnClass, item.ColumnClass);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_ActivePhase, item.ActivePhase);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_ColumnLength, item.ColumnLength);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_CarrierGas, item.CarrierGas);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_Substrate, item.Substrate);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_ColumnDiameter, item.ColumnDiameter);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_PhaseThickness, item.PhaseThickness);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_DataType, item.DataType);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_ProgramType, item.ProgramType);

                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_StartTemp, item.StartTemp);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_EndTemp, item.EndTemp);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_HeatRate, item.HeatRate);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_InitialHold, item.InitialHold);
                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_FinalHold, item.FinalHold);

                    AddStrToBlock(span, Properties.Resources.NISTDetailWindow_WriteRIInfo_Description, item.Description);

                    // The source text may hold bold or italic tags, so it is rendered through
                    // AddHtmlToBlock instead of being added as plain text.
                    if (!string.IsNullOrEmpty(item.Source))
                    {
                        span.Inlines.Add(Properties.Resources.NISTDetailWindow_WriteRIInfo_Source__);
                        AddHtmlToBlock(span, item.Source);
                    }
                    span.Inlines.Add(Environment.NewLine);
                    col.Add(span);
                }
            }

        }

        [Localizable(false)]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Ошибка в анализаторе, ложноположительно")]
        private static void AddHtmlToBlock(Span span, string source)
        {
            // ReSharper disable LocalizableElement
            var parts = source.Split(new [] { "<b>", "</b>", "<i>", "</i>" }, StringSplitOptions.RemoveEmptyEntries).ToList();


            // The parts become separate spans that carry no font of their own, so they take their
            // font from the caller's span.
            var newList = new List<Span>();
            //New list to maintain the special formatting
            var span1 = new Span();
            span1.Inlines.Add(parts[0]);
            newList.Add(span1);

            int span1Index = 0;

            for (int partIndex = 1; partIndex < parts.Count; partIndex++)
            {
                var newSpan = new Span();
                // Moves the scan position past the previous part's text, so that
                // source[span1Index] should be the '<' of the next tag.
                span1Index += parts[partIndex - 1].Length;
                if (span1Index + 1 < source.Length)
                {
                    if (source[span1Index + 1] == 'b')
                    {
                        newSpan.FontWeight = FontWeights.Bold;
                        // Skips both tags of the pair at once, 3 characters for "<b>" plus 4 for
                        // "</b>". For "Ab <b>Cd</b> ef" the position goes 3, then 10, then 12, so
                        // "Cd" is bold and " ef" plain.
                        span1Index += 7;
                    }
                    else if (source[span1Index + 1] == 'i')
                    {
                        newSpan.FontStyle = FontStyles.Italic;
                        // Same 7-character skip for an "<i>...</i>" pair.
                        span1Index += 7;
                    }
                }

                newSpan.Inlines.Add(parts[partIndex]);
                newList.Add(newSpan);
            }
            
            span.Inlines.AddRange(newList);                
            span.Inlines.Add(Environment.NewLine);
            // ReSharper restore LocalizableElement
        }

        [Localizable(false)]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Ошибка в анализаторе, ложноположительно")]
        [SuppressMessage("Microsoft.Globalization", "CA1303")]        
        private void AddStrToBlock(Span span, string caption, string value)
        {           
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            
            span.Inlines.Add(string.Format("{0}: {1}{2}", caption, value, Environment.NewLine));
        }

        /// <summary>
        /// Clears the delegate so that no further advanced lookups run, then disposes the graph
        /// control.
        /// </summary>
        public void Dispose()
        {
            AdvancedInfo = null;
            synchroGraph.Dispose();
        }
    }
}
