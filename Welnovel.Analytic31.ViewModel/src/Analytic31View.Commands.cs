/*
 * Implements the mass-spectrum identification commands of the view: manual spectrum search,
 * automatic quality analysis over the whole run, naming of peaks from search candidates, and
 * per-peak area spectra. Long work runs through _backgroundWorkerEx, whose handlers build Triangle
 * lists, query the shared _nist database and hand the outcome back to the GUI thread through
 * SetMSDSearchResultWithWriter. _nist is created lazily by SafeGetNist, and
 * CheckNistInitialization must succeed before any search touches it. MSDSearchResult holds the
 * full result, while MSDSearchResultFiltered holds what the NISTSearchText filter leaves and keeps
 * ActiveTriangle pointing at one of its triangles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.SearchResult;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.A4MSD.SearchResult.Settings;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.NIST.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using MethodInfo = Welnovel.A4MSD.Model.Utils.MethodInfo;
using NISTFoundResult = Welnovel.Analytic31.CommonClasses.NISTFoundResult;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;
namespace Welnovel.Analytic31.ViewModel
{
    partial class Analytic31View
    {
        public bool IsMSDSearchResultChanged { get; private set; }
        /// <summary>
        /// Names MSD-channel peaks after the most probable search candidate near each peak top. A
        /// non-null param renames every peak with points; a null param skips permanent peaks. Peaks
        /// with no matching triangle keep their current name.
        /// </summary>
        public void CandidateToPeakNameExecuted(object param)
        {
            var msdSearchResult = MSDSearchResult;
            var chromatogramPackage = this.ChromatogramPackage;
            if (chromatogramPackage == null || !CandidateToPeakNameCanExecute(msdSearchResult))
                return;

            var channels = chromatogramPackage.Chromatogram.Channels;
            var all = param != null;

            foreach (var channel in channels.Where(a=>a.IsMsdChannel()))
            {
                // Peaks without Points are skipped because their top, begin and end times are
                // needed below.
                foreach (var peak in channel.Peaks.Where( a=> a.Points != null && (all || !a.IsPermanent)))
                {

                    //find triangles with perfect match
                    var peakTime = peak.Points.Top.Time;
                    var triangles = new List<Triangle>();


                    foreach (var triangle in msdSearchResult.Triangles)
                    {
                        // The tolerance scales with peak width: a peak from 10.0 to 10.8 gives
                        // delta 0.1, so narrow peaks only accept triangles close to their top.
                        var delta = (peak.Points.End.Time - peak.Points.Begin.Time)/8.0; //8.0 was calculated emperically. it works good for 10 and 3 hz data

                        if (triangle.ReperTime.IsSame(peakTime, delta))
                            triangles.Add(triangle);
                    }

                    //find triangle with maximal probability
                    Triangle max = null;

                    // A strict greater-than keeps the first triangle when probabilities tie.
                    foreach (var triangle in triangles)
                    {
                        if (max == null)
                            max = triangle;
                        else if (triangle.Candidate.Probability > max.Candidate.Probability)
                            max = triangle;
                    }
                    if (max != null)
                        peak.Name = max.Candidate.Name.Name;
                }
            }
        }
        /// <summary>
        /// Naming only makes sense when a result exists with at least one triangle.
        /// </summary>
        public bool CandidateToPeakNameCanExecute(MSDSearchResult msdSearchResult)
        {
            return msdSearchResult != null && msdSearchResult.Triangles != null && msdSearchResult.Triangles.Any();
        }

        public NISTDetailWindow NISTDetailWindow { get; private set; }

        /// <summary>
        /// Keeps a single detail window: it is created and wired on first use, reused while it
        /// exists, and left alone when already visible.
        /// </summary>
        public void ShowNISTDetailWindowExecuted()
        {
            var window = NISTDetailWindow;

            if (window == null)
            {
                window = new NISTDetailWindow()
                {
                    SynchroGraphSettings = StorageUI.ProjectSettings.SynchroGraphSettings,
                    AdvancedInfo = component =>
                    {
                        if (!CheckNistInitialization(true))
                            return null;
                        return _nist.GetAdvancedInfo(component);
                    }
                };
                window.DataContext = this;
                // Registers the window in universal storage under a fixed key.
                GuiUtils.RegisterInStorage(window, Storage.UniversalStorage, Prefixs.MainPrefix + "NISTDetailWindow");
                window.Closed += NISTDetailWindowClosed;
            }
            else
            {
                GuiUtils.CheckWindow(window);
                if (window.IsVisible)
                    return;
            }

            GuiUtils.Show(window);
            GuiUtils.CheckWindow(window);
            NISTDetailWindow = window;
        }

        /// <summary>
        /// Detaches the handler, drops the DataContext and disposes the window, then clears
        /// NISTDetailWindow so the next show creates a fresh one.
        /// </summary>
        private void NISTDetailWindowClosed(object sender, EventArgs e)
        {
            var window = (NISTDetailWindow)sender;
            window.Closed -= NISTDetailWindowClosed;
            window.DataContext = null;
            window.Dispose();
            NISTDetailWindow = null;
            GuiUtils.BringToFrontMainWindow(window);
        }

        public IAnalytic31Command ManualSearch { get; private set; }

        /// <summary>
        /// Searches NIST for the manually prepared spectrum and appends the answer as a new
        /// triangle to the current search result, creating one if needed. Licence, NIST readiness
        /// and MSD data are checked first; any failure ends the command without changes.
        /// </summary>
        private void ManualSearchExecute()
        {
            if (!CheckSpectrumLicence()  ||  !CheckNistInitialization(true) || !CheckCentroidSearch())
                return;

            var manual = Manual;
            var data = MsdData;
            var nist = _nist;

            if (manual == null || data == null)
                return;

            var tr = new Triangle();
            var final = manual.GetFinalSpectr();

            // The search works on centroided spectra, so profile data from a non-centroid device
            // is converted first.
            if (!data.DeviceMethod.IsCentroid)
                final = final.ToCentroid();

            if (final.IsEmpty)
            {
                GuiUtils.ShowMessageBox(Properties.Resources.Analytic31View_ManualSearchExecute_Спектр_пуст_, GuiUtils.Program, MessageBoxButton.OK, MessageBoxImage.Error, 2);
                return;
            }

            tr.SetSpectr(final.Points);

            var info = final.Info.Signal;
            // The triangle is placed at the middle of the spectrum's signal window: TimeStart 4.0
            // and TimeEnd 5.0 give ReperTime 4.5.
            tr.ReperTime = (info.TimeStart + info.TimeEnd) / 2.0;
            tr.Info = final.Info;

            var fast = nist.Find(tr.Masses, tr.Abound);

            // When the search fails the triangle is still added, only without Components.
            if (fast.IsSucceded)
            {
                tr.Components = fast.Components;
            }

            var result =  MSDSearchResult;

            if (result == null)
            {
                var methodInfo = MSDSettingsHelper.GetMethodInfo(data.Settings);
                // Settings are deep-cloned so that later edits to project settings do not alter a
                // stored result.
                result = new MSDSearchResult {Settings = Serializer.DeepClone(Storage.ProjectSettings.QualityAnalyseSettings)};
                result.StartMass = methodInfo.StartMass;
                result.EndMass = methodInfo.EndMass;
                result.Triangles = new List<Triangle>();
            }

            // The provider is refreshed even for an existing result so that it refers to the
            // current data.
            result.MSDDataProvider = data.Provider;
            result.Triangles.Add(tr);
            result.CallTrianglesChanged();
            SetMSDSearchResultWithWriter(result);
            // Switches to the quality view and selects the new triangle so the user sees the
            // manual result at once.
            ViewType = ViewType.MSDQualityAnalyse;
            ActiveTriangle = tr;
        }

        public IAnalytic31Command ShowNistSelectFolderDialog { get; private set; }

        /// <summary>
        /// Lets the user pick the NIST library folder; does nothing before the settings are
        /// initialized, and the path changes only when the dialog returns OK.
        /// </summary>
        private void ShowNistSelectFolderDialogExecute()
        {
            if (!NistLibrarySettings.IsInitialized)
                return;

            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog()
            {
                SelectedPath = NistLibrarySettings.Path,
                ShowNewFolderButton = false
            };

            // WindowWrapper gives the WinForms dialog the WPF main window as owner.
            if (folderBrowserDialog.ShowDialog(new WindowWrapper(GuiUtils.MainWindow)) == System.Windows.Forms.DialogResult.OK)
                NistLibrarySettings.Path = folderBrowserDialog.SelectedPath;
        }

        public IAnalytic31Command AutoFindNistFolder { get; private set; }

        public IAnalytic31Command ShowIntegrationWindow { get; private set; }

        public IAnalytic31Command SpectrSubtraction { get; private set; }

        /// <summary>
        /// The extra toolbar commands exist only in the spectrum view; every other view gets null.
        /// </summary>
        private System.Collections.Generic.IEnumerable<object> AdditionCommands()
        {
            return ViewType != ViewType.MSDSpectr ? null : new List<object>()
            {
                ManualSearch,
                SpectrSubtraction
            };
        }

        public bool IsSpectrSubtraction
        {
            get { return _isSpectrSubtraction; }
            // The graph is switched in the same call so its noise subtraction mode always follows
            // this flag.
            private set
            {
                _isSpectrSubtraction = value;
                _graph.Value.SetNoiseSubstractionMode(value);
            }
        }

        /// <summary>
        /// Creates the NIST database on first call and caches it. If construction throws, the error
        /// is logged only the first time and null is returned; later calls retry construction
        /// because _nist stays null.
        /// </summary>
        public NISTDataBase SafeGetNist()
        {
            if (_nist != null)
                return _nist;

            try
            {
                _nist = new NISTDataBase(NistLibrarySettings);
            }
            catch (Exception e)
            {
                if (_needShowCreationMessage)
                {
                    _needShowCreationMessage = false;
                    StaticLog.Log(e);
                }
            }

            return _nist;
        }

        /// <summary>
        /// Gates spectrum features on the "SpectrumLab" licence through the about dialog.
        /// </summary>
        private bool CheckSpectrumLicence()
        {
            return Welnovel.Analytic3.UserControls.AboutDialog.Check("SpectrumLab", new Welnovel.Analytic3.UserControls.AdvancedAboutInfo()
            {
                Product= Properties.Resources.Analytic31View_CheckSpectrumLicence_Спектр
            });
        }

        /// <summary>
        /// Only checks that MSD data is loaded.
        /// </summary>
        bool CheckCentroidSearch()
        {
           var msdData = MsdData;

           return msdData != null;
        }

        /// <summary>
        /// Readiness runs in three steps: obtain the database, initialize it if not yet done, then
        /// set up search; any failure returns false. Error boxes are marshalled to the GUI thread
        /// and shown once per session unless forceShowMessage is true; answering Yes opens the
        /// settings window. Exceptions are logged and reported as false.
        /// </summary>
        public bool CheckNistInitialization(bool forceShowMessage)
        {
            try
            {
                var nist = SafeGetNist();

                if (nist == null)
                    return false;

                // InitEx is tried only when IsInit is false, so an initialized database is not
                // reinitialized.
                if (!nist.IsInit && !nist.InitEx())
                {
                    GuiUtils.InvokeInGui(() =>
                    {
                        // The init-message flag is tested inside the GUI callback, so the check
                        // and its clearing both run on the GUI thread.
                        if (forceShowMessage || _needShowInitMessage)
                        {
                            _needShowInitMessage = false;

                            if (GuiUtils.ShowMessageBox(Properties.Resources.Analytic31View_CheckNistInitialization_Невозмоно_проинициализировать_работу_с_библиотекой_NIST__Проверить_настройки_, GuiUtils.Program, MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                            {
                                ShowSettingsSetupWindow(null);
                            }
                        }
                    });

                    return false;
                }

                if (!nist.SetupSearch())
                {
                    // Here the search-message flag is tested and cleared on the calling thread
                    // before the box is queued.
                    if (forceShowMessage || _needShowSearchMessage)
                    {
                        _needShowSearchMessage = false;

                        GuiUtils.InvokeInGui(() =>
                        {
                            if (GuiUtils.ShowMessageBox(Properties.Resources.Analytic31View_CheckNistInitialization_Невозмоно_проинициализировать_поиск_в_NIST__Проверить_настройки_, GuiUtils.Program, MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                            {
                                ShowSettingsSetupWindow(null);
                            }
                        });
                    }

                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                StaticLog.Log(e);
                return false;
            }
        }

        /// <summary>
        /// Search text is upper-cased with invariant culture so filtering does not depend on letter
        /// case; null and empty stay as they are. Each assignment refilters and then raises the
        /// change notification.
        /// </summary>
        public string NISTSearchText
        {
            get { return _nistSearchText; }
            set
            {
                _nistSearchText = string.IsNullOrEmpty(value) ? value : value.ToUpperInvariant();
                Filter();
                OnPropertyChanged("NISTSearchText");
            }
        }

        /// <summary>
        /// An empty filter or missing result shows the full result directly. Otherwise filtering
        /// runs in the background worker; a request made while the worker is busy is dropped, not
        /// queued.
        /// </summary>
        public void Filter()
        {
            var msd = MSDSearchResult;

            if (msd == null || string.IsNullOrEmpty(NISTSearchText))
            {
                MSDSearchResultFiltered = msd;
                return;
            }

            if (_backgroundWorkerEx.IsCalculated)
                return;

            _backgroundWorkerEx.RunWorkerAsync(NISTSearchText);
        }

        public MSDSearchResult MSDSearchResult
        {
            get { return _msdSearchResult; }
            // Only notifies; refreshing the filtered view is left to callers such as Filter.
            private set
            {
                _msdSearchResult = value;
                OnPropertyChanged("MSDSearchResult");
            }
        }

        public MSDSearchResult MSDSearchResultFiltered
        {
            get { return _msdSearchResultFiltered; }
            private set
            {
                _msdSearchResultFiltered = value;
                OnPropertyChanged("MSDSearchResultFiltered");

                // Deferred to the GUI thread so the selection is fixed after the bound list
                // updates: the active triangle is kept if it is still in the filtered list,
                // otherwise the first triangle (or null for an empty list) becomes active.
                GuiUtils.BeginInvoke(() =>
                {
                    if (value == null)
                    {
                        ActiveTriangle = null;
                        return;
                    }

                    var active = ActiveTriangle;

                    if (active == null || !value.Triangles.Contains(ActiveTriangle))
                    {
                        active = value.Triangles.FirstOrDefault();
                        ActiveTriangle = active;
                    }
                });
            }
        }



        /// <summary>
        /// Static dependency-property callback that forwards to the instance.
        /// </summary>
        static void ActiveTriangleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Analytic31View)d).OnActiveTriangleChanged();
        }

        /// <summary>
        /// Keeps the selected chromatogram peak in step with the newly active triangle.
        /// </summary>
        void OnActiveTriangleChanged()
        {
            SyncTriangleAndSelectedPeak(true);
        }

        public Triangle ActiveTriangle
        {
            get { return (Triangle)GetValue(ActiveTriangleProperty); }
            set { SetValue(ActiveTriangleProperty, value); }
        }

        


        public NISTWrapper SelectedNISTComponent
        {
            get { return (NISTWrapper)GetValue(SelectedNISTComponentProperty); }
            set { SetValue(SelectedNISTComponentProperty, value); }
        }

        /// <summary>
        /// Starts automatic search in the background after the same checks as manual search. A
        /// non-null param asks to build candidates from existing peaks rather than from ion
        /// chromatograms.
        /// </summary>
        private void ShowQualityAnalyseDialogExecute(object param)
        {
            if (!CheckSpectrumLicence() || !CheckNistInitialization(true) || !CheckCentroidSearch())
                return;

            _backgroundWorkerEx.RunWorkerAsync(new AutoSearchParam(MsdData, ChromatogramPackage.Chromatogram, param!= null));
        }

        /// <summary>
        /// Background handler that fills each MSD peak's identification list with a spectrum of
        /// peak areas per mass, normalized to percent of its largest value. Phase one computes an
        /// area scan per peak; phase two writes exactly Count entries per peak, padding or zeroing
        /// as needed. Progress is shown and finally hidden, and cancel() is called on every exit
        /// through finally.
        /// </summary>
        void BackgroundMSDPeakIdentification(object msdpeakidentification, Func<bool> cancel)
        {
            var msdPeakIdentification = msdpeakidentification as MSDPeakIdentification;

            if (msdPeakIdentification == null)
                return;

            var msdPeaks = msdPeakIdentification.MsdPeaks;
            var data = msdPeakIdentification.MsdData;
            var chromatogramPackage = ChromatogramPackage;

            if (data == null || chromatogramPackage == null)
                return;

            var rulesDefinition = MsdWork.GetRulesDefinition(chromatogramPackage.Chromatogram, data);

            int count = msdPeakIdentification.Count;

            // A requested count below one leaves identifications untouched.
            if (count < 1)
                return;

            try
            {
                GuiUtils.Invoke(() => ShowProgress("Спектр 1/2"));
                // bunches is at least 1 so the progress division below can never divide by zero.
                var bunches = Math.Max(data.TotalRealCount, (uint)1); 

                SetProgress(0);

                var dictionary = new Dictionary<MSDPeak, IScan>();
                
                int current = 0;

                foreach (var msdPeak in  msdPeaks)
                {
                    dictionary[msdPeak] = GetAreasByTime(msdPeak, rulesDefinition, data);
                    current++;
                    // Progress is reported only every tenth peak to avoid slowing the loop with
                    // GUI updates.
                    if (current%10 == 0) //часто не обновляем - торомозит
                        SetProgress(current/(long) bunches);
                }
                
                GuiUtils.Invoke(() => ShowProgress("Спектр 2/2"));
                
                foreach (var keyValuePair in dictionary)
                {
                    var scan = keyValuePair.Value;                 
                    
                    var msdIdent = keyValuePair.Key.Peak.MsdIdentifications; 
                    // SyncChange is set before the collection is changed.
                    msdIdent.SyncChange = true;

                    // The list is grown to at least count entries so indexing up to count - 1 is
                    // valid.
                    while (msdIdent.Count < count)
                        msdIdent.Add(new MsdIdentification());

                    int i = 0;

                    if (scan != null)
                    {
                        var result = new List<PointD>();

                        for (int j = 0; j < scan.Count; j++)
                        {
                            result.Add(new PointD(scan.ArX[j], scan.ArY[j]));
                        }
                        
                        var intensMax = 0.0;
                        foreach (var pointD in result)
                        {
                            // At most count points are written; extra scan points are ignored.
                            if (i >= count)
                                break;
                            var ident = msdIdent[i];

                            ident.Mass = pointD.X;
                            ident.Intensity.Value = pointD.Y;

                            intensMax = Math.Max(pointD.Y, intensMax);

                            i++;
                        }

                        // Intensities become percent of the maximum: a maximum of 2000 gives
                        // divisor 20, so 500 becomes 25. The rounding is away from zero, so 12.5
                        // becomes 13.
                        intensMax /= 100;

                        // An all-zero scan skips normalization, avoiding division by zero.
                        if (intensMax > 0)
                            foreach (var ident in msdIdent)
                            {
                                ident.Intensity.Value = Math.Round((ident.Intensity.Value/intensMax), MidpointRounding.AwayFromZero);
                            }
                    }

                    // Slots not filled from the scan, including all of them when there is no scan,
                    // are reset to mass 0 and intensity 0.
                    while (i < count)
                    {
                        var ident = msdIdent[i];
                        ident.Mass = 0;
                        ident.Intensity.Value = 0;
                        i++;
                    }
                }
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc);
            }
            finally
            {
                cancel();
                GuiUtils.BeginInvoke(HideProgress);
            }
        }

        /// <summary>
        /// Builds a centroid scan of peak areas for one identified peak: the rule's main mass with
        /// the main peak area, followed by each support peak's mass and area. Returns null when no
        /// rule carries the peak's name or the peak has no owning channel.
        /// </summary>
        IScan GetAreasByTime(MSDPeak peak, RulesDefinition rulesDefinition, IMSData data)
        {
            var rule = rulesDefinition.ChinaRules.FirstOrDefault(a => a.Component.Name == peak.Peak.Name);
            var channel = peak.Peak.FindOwner<Channel>();

            if (rule == null || channel == null)
                return null;

            List<float> arrx = new List<float>();
            List<float> arry = new List<float>();

            var mainpeak = peak.Peak;

            var chrom = ChromatogramPackage.Chromatogram;

            // A peak without points has no area of its own, so a support peak is searched at the
            // rule's mass around the peak time.
            if (peak.Peak.Points == null)
            {
                mainpeak = MSDComponentsV2.FindSupportPeak(Storage.ProjectSettings.OnlinePeakFindSettings, chrom, channel, peak.Peak, rule.Component.Mass, peak.Time);
            }

            mainpeak.RecalcArea();

            arrx.Add((float)rule.Component.Mass);
            arry.Add((float)mainpeak.Calculation.Area);

            var supportPeaks = MSDComponentsV2.GetSupportPeaks(peak.Peak, data, rulesDefinition, Storage.ProjectSettings.OnlinePeakFindSettings);

            foreach (var supportPeak in supportPeaks)
            {
                supportPeak.RecalcArea();
                // The support peak's mass is carried in its Tag as a boxed double, hence the
                // unboxing before the float cast.
                arrx.Add((float)(double)supportPeak.Tag);
                arry.Add((float)supportPeak.Calculation.Area);
            }

            return new CentroidScan()
            {
                ArX = arrx.ToArray(),
                ArY = arry.ToArray(),
                Count = arrx.Count,
            };
        }


        /// <summary>
        /// Background handler for automatic search. Candidates come either from existing MSD peaks
        /// or from ion chromatograms that are built, integrated and turned into triangles; they are
        /// then finalized, searched in NIST, and only those with components are kept. The finally
        /// block always publishes the result on the GUI thread, even after cancellation or failure,
        /// when it is null or has Triangles left unassigned here.
        /// </summary>
        void BackgroundQualityAnalyse(object msddata, Func<bool> cancel)
        {
            var autoSearchParam = msddata as AutoSearchParam;

            // Infinite mass bounds mark the range as unset until method info is read.
            var result = new MSDSearchResult {StartMass = double.PositiveInfinity, EndMass = double.NegativeInfinity};
            var nist = _nist;
            result.Settings = Serializer.DeepClone(Storage.ProjectSettings.QualityAnalyseSettings);

            IMSData data = autoSearchParam == null ? null : autoSearchParam.MsdData;

            try
            {
                // Clearing the text also runs Filter, so the filtered view drops the previous
                // search text.
                NISTSearchText = null;

                if (data == null)
                    return;

                // Searching requires centroid data, so the input is converted first.
                data = MSDDataExtension.GetCentroidMSData(data);

                var methodInfo = MSDSettingsHelper.GetMethodInfo(data.Settings);
                result.StartMass = methodInfo.StartMass;
                result.EndMass = methodInfo.EndMass;
                result.MSDDataProvider = data.Provider;

                var watch = new Stopwatch();
                var logMs = watch.ElapsedMilliseconds;

                TriangleSettings triangleSettings = result.Settings.TriangleSettings;
                List<Triangle> triangles = null;

                if (autoSearchParam.IsExistingPeaks)
                {
                    GuiUtils.Invoke(() => ShowProgress(Properties.Resources.Analytic31View_BackgroundQualityAnalyse_Создаем_список_кандидатов_из_пиков_));
                    triangles = new List<Triangle>();

                    // Only MSD channel peaks with points become candidates, since their top, begin
                    // and end times define the triangle.
                    foreach (var chromAndMsdChannel in (from chromCh in autoSearchParam.Chromatogram.AllPeakChannel()
                                                        where chromCh.Channel.IsMsdChannel() && chromCh.Peak.Points != null
                                                        select chromCh))
                    {
                        Peak mainpeak = chromAndMsdChannel.Peak;

                        var tr = new Triangle();
                        // A peak-based triangle is a single point in time at the peak top, with
                        // its width taken from the peak bounds.
                        tr.MinTime = tr.MaxTime = tr.ReperTime = mainpeak.Points.Top.Time;
                        tr.ReperWidth = Math.Abs(mainpeak.Points.End.Time - mainpeak.Points.Begin.Time);

                        // Bounds are ordered so Left is never after Right: begin 5.2 and end 5.0
                        // give Left 5.0, Right 5.2 and width 0.2.
                        tr.Left = Math.Min(mainpeak.Points.Begin.Time, mainpeak.Points.End.Time);
                        tr.Right = Math.Max(mainpeak.Points.Begin.Time, mainpeak.Points.End.Time);
                        tr.ReperHeight = mainpeak.Calculation.Height;

                        triangles.Add(tr);
                    }
                    if (triangleSettings.UseImprovedSpectr)
                    {
                        MsdWork.FillTrianglesSpectr(triangles, data, cancel, SetProgress);
                    }
                }
                else
                {
                    GuiUtils.Invoke(() => ShowProgress(Properties.Resources.Analytic31View_BackgroundQualityAnalyse_Создаем_список_кандидатов_построение_ионохроматограмм_));

                    watch.Start();

                    var analysisSettings = result.Settings;

                    var ionoChannels = MsdWork.BuildIonograms(data, cancel, analysisSettings);
                    // A null ionogram list ends the search with a null result.
                    if (ionoChannels == null)
                    {
                        result = null;
                        return;
                    }
                    if (cancel())
                        return;

                    logMs = watch.ElapsedMilliseconds;



                    GuiUtils.Invoke(() => ShowProgress(Properties.Resources.Analytic31View_BackgroundQualityAnalyse_Создаем_список_кандидатов_интегрирование_ионохроматограмм_));

                    MsdWork.IntegrateIonoChannels(ionoChannels, result.Settings.IntegrationSettings, cancel, SetProgress);
                    if (cancel())
                        return;

                    // -1 is passed to SetProgress after integration finishes.
                    SetProgress(-1);

                    logMs = watch.ElapsedMilliseconds;

                    if (triangleSettings.UseImprovedSpectr && triangleSettings.ImprovedSpectrType == ImprovedSpectrType.Clear)
                        GuiUtils.Invoke(() => ShowProgress(Properties.Resources.Analytic31View_BackgroundQualityAnalyse_Поиск_для_уточнения_спектра_с_использованием_традиционного_метода));
                    else
                        GuiUtils.Invoke(() => ShowProgress(Properties.Resources.Analytic31View_BackgroundQualityAnalyse_Поиск_для_уточнения_спектра_с_использованием_усложненного_метода));

                    watch.Restart();

                    triangles = MsdWork.CreateTriangleList(ionoChannels, cancel, SetProgress, result.Settings);

                }


                if (cancel())
                    return;

                logMs = watch.ElapsedMilliseconds;

                if (triangleSettings.UseImprovedSpectr)
                {
                    if (triangleSettings.ImprovedSpectrType == ImprovedSpectrType.Substraction)
                        GuiUtils.Invoke(() => ShowProgress(Properties.Resources.Analytic31View_BackgroundQualityAnalyse_Улучшение_разрешения_с_использованием_уменьшения_диапазона_масс));

                }
                else
                {
                    GuiUtils.Invoke(() => ShowProgress(Properties.Resources.Analytic31View_BackgroundQualityAnalyse_Зануление_зоны_другому_компоненту));
                }

                // Finalization runs on the triangles of both branches before the NIST search.
                MsdWork.FinalizeTriangleList(triangles, data, result.Settings, cancel, SetProgress);



                if (cancel())
                    return;

                GuiUtils.Invoke(() => ShowProgress(Properties.Resources.Analytic31View_BackgroundQualityAnalyse_Работа_с_базой_NIST));

                watch.Restart();

                // FindAll uses the database checked when the command started.
                nist.FindAll(triangles, cancel, SetProgress);

                if (cancel())
                    return;

                GuiUtils.Invoke(() => ShowProgress(Properties.Resources.Analytic31View_BackgroundQualityAnalyse_Финализация));

                var filtered = new List<Triangle>();
                if (triangles != null)
                {
                    foreach (var triangle in triangles)
                    {
                        // Triangles with no NIST components are dropped from the result.
                        if (triangle.Components != null && triangle.Components.Any())
                            filtered.Add(triangle);
                    }
                }

                result.Triangles = filtered;

                logMs = watch.ElapsedMilliseconds;

            }
            catch (Exception e)
            {
                StaticLog.Log(e);
                // Any failure is logged and replaced by a null result so no partial data is shown
                // as a finished search.
                result = null;
            }
            finally
            {
                // Cancellation is read before posting to the GUI thread so the callback uses the
                // state at the end of the work.
                var isCanceled = cancel();

                GuiUtils.BeginInvoke(() =>
                {
                    // The quality view is opened only for an uncancelled search that found at
                    // least one triangle; the result is stored in every case.
                    if (!isCanceled && result != null && result.Triangles != null && result.Triangles.Any())
                        ViewType = ViewType.MSDQualityAnalyse;

                    SetMSDSearchResultWithWriter(result);
                    HideProgress();
                });
            }
        }
    }
}
