/*
 * Builds the main view over one data store and hosts its small helpers. The constructor first
 * stores the data store and assigns process-wide static hooks, then runs a fixed sequence of setup
 * calls. The rest is a set of callbacks. Two of them refresh the visible refreshable controls,
 * when the user changes or when one peak-search setting changes. Accessor pairs are registered
 * with UniversalStorage, journal and file-progress handlers update status, and navigation handlers
 * feed UserMove. RadioSample turns a text line holding a date-time prefix and a hex payload into
 * intensities per unit time. MSDSpectrParam bundles the parameters of a spectrum request and
 * compares them with IsSame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Welnovel.A4MSD;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Model;
using Welnovel.A4MSD.SearchResult;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.A4MSD.SearchResult.Utils;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Analytic31.CommonClasses.PDA;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.UserControls.Classes;
using static Welnovel.Analytic31.UserControls.Classes.UserControlClasses;
using Welnovel.Analytic31.ViewModel.Classes;
using Welnovel.Analytic31.ViewModel.Globals;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Chromatogram.SmartReport.Process;
using Welnovel.ModBus.Slave;
using Welnovel.Analytic31.WorkThreads;
using System.ServiceModel.Channels;
using Welnovel.Analytic3.UserControls;
using System.Windows.Input;
using Welnovel.Analytic31.FileMsdWriter;
using IMSData = Welnovel.A4MSD.Data.IMSData;
using ICommand = System.Windows.Input.ICommand;
using IProcess = Welnovel.Chromatogram.Model.Process;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.ViewModel {
    public partial class Analytic31View
                    : BaseAsyncCalculation,
                        IWeakEventListener,
                        IAnalytic31ViewGui,
                        IAnalytic31View,
                        IView,
                        IProjectViewer,
                        IAnalytic31SpecialView,
                        IDisposable {

        #region public Analytic31View(IDataStore dataStore)

        /// <summary>
        /// Kept for the view's lifetime; AddToJournal resolves journal names through it.
        /// </summary>
        private readonly IDataStore _dataStore;

        /// <summary>
        /// The main view over one data store (the program's start makes it with DataHub's default
        /// store). It sets the engine hooks the console start (Analytic31Console) sets too, then builds the
        /// controls and commands, loads the processing plugins and calculation extensions, and
        /// connects to the Panel when the command line asks for it.
        /// </summary>
        public Analytic31View(IDataStore dataStore)
        {
            _dataStore = dataStore;
            // The project browser of the data store is this view's own (with chromatograms).
            _dataStore.ProjectProvider.OverrideShowProjectDialog(showProject);

            // These targets are static members, so each assignment applies process-wide and a
            // later constructed view overwrites what an earlier one set. They are all assigned
            // before any of the setup calls below run.
            Welnovel.Analytic31.Calculation.Classes.Extensions.CreateReportPluginDelegate = () => new Welnovel.Chromatogram.SmartReport.Process.Process();
            Welnovel.Chromatogram.Model.PluginHelper.SupportPeaksDelegate = MSDComponentsV2.GetSupportPeaks;
            Welnovel.Analytic31.CommonClasses.Utils.FileMutexDelegate = Welnovel.Chromatogram.Manager.MutexGenerator.Instance.Generate;
            Welnovel.CommonSettingsLibrary.CSLUtils.FileMutexDelegate = Welnovel.Chromatogram.Manager.MutexGenerator.Instance.Generate;
            Welnovel.Analytic31.CommonClasses.Utils.ImpersonateDelegate = Welnovel.Chromatogram.Manager.SecureUser.TryImpersonate;
            // The middle calculation runs PostRun with Log.Null and an empty callback.
            Welnovel.Analytic31.CommonClasses.CalcMiddle.MiddleCalc.CalcMiddleProcess = pack => Welnovel.Chromatogram.Quantitation.Process.Calculation.PostRun(pack, Welnovel.Chromatogram.Model.Log.Null, () => { });
            Welnovel.Analytic31.CommonClasses.Logic.SetupReportsTemplateDelegate = AddReportTemplates;
            Welnovel.Analytic31.CommonClasses.Common.StoreDelegate = Welnovel.Analytic31.DataAccesHub.DataHub.CreateStore;
            Welnovel.Analytic31.CommonClasses.Common.UserRights = Classes.UserRights.Instance;
            Welnovel.Chromatogram.Model.PluginHelper.ExtrasDelegate = Welnovel.Analytic31.CommonClasses.Storage.GetProcessExtras;

            SubscribeToSources();
            InitUserView();
            InitGLP();
            CreateControls();
            SubscribeToStatic(true);
            Welnovel.Analytic31.CommonClasses.Storage.UniversalStorage.Register(_recentFiles);
            // How many recent files are kept (a main setting; RecentFiles itself starts with none).
            Welnovel.Analytic31.CommonClasses.Storage.UniversalStorage.Register(Prefixs.RecentFiles + "MaxValues", get_RecentMaxValues, set_RecentMaxValues, 10);
            CreateCommands();
            AddCustomMenu();
            CreateCalcMiddleCommands();
            CreateGraduationCommands();
            CreateProgramming();
            InitMsdWork();
            SubscribeToSpectrClasses();
            LoadProcesses();
            LoadExtensions();
            InitSpecialMenuItems();
            CreateConnection();
        }

        #region IWeakEventListener Members

        /// <summary>
        /// The Where filter keeps only controls implementing IAnalytic31RefreshControl, so the cast
        /// in the foreach cannot fail and other visible controls are left untouched.
        /// </summary>
        void UserRights_UserChanged() {
            StaticLog.LogInfo("UserRights.UserChanged");
            // ReSharper disable CanBeReplacedWithTryCastAndCheckForNull
            foreach (
                IAnalytic31RefreshControl control in
                    _visibleControls.Where(a => a is IAnalytic31RefreshControl))
                // ReSharper restore CanBeReplacedWithTryCastAndCheckForNull
            {
                control.Refresh();
            }
        }

        private void LinearSettingsManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args) {
            // Only this property name triggers a refresh; changes to any other setting are ignored
            // here.
            if (args.PropertyName == "PeakSearchUseExtendedSettings") {
                // ReSharper disable CanBeReplacedWithTryCastAndCheckForNull
                foreach (
                    IAnalytic31RefreshControl control in
                        _visibleControls.Where(a => a is IAnalytic31RefreshControl))
                    // ReSharper restore CanBeReplacedWithTryCastAndCheckForNull
                {
                    control.Refresh();
                }
            }
        }

        /// <summary>
        /// Getter registered with UniversalStorage under the RecentFiles MaxValues key; it returns
        /// the current limit boxed as object.
        /// </summary>
        private object get_RecentMaxValues() {
            return RecentFiles.MaxValues;
        }

        private void set_RecentMaxValues(object value) {
            // Unboxing cast: the stored value must be a boxed Int32, because a boxed long or a
            // string throws InvalidCastException here.
            RecentFiles.MaxValues = (Int32)value;
        }

        private String get_LogFileName() {
            return _logger.FileName;
        }

        private void AddToJournal(String chromatogramId, ProjectJournalAction action, String comment) {
            // The enum cast maps by numeric value, so each ProjectJournalAction member must share
            // its number with the intended JournalAction member.
            GLPLibrary.WelnovelJournal.AddToJournal(_dataStore.GetJournalName(chromatogramId), chromatogramId, (GLPLibrary.JournalAction)action, comment);
        }

        private void OnFileLoading(object sender) {
            SetBackInfo(Resources.Analytic31View_Analytic31View_Загрузка___, BackInfoType.Load);
        }

        private void OnFileSaving(object sender) {
            // Counts every save start, whether or not the save later completes.
            CountSave++;
            SetBackInfo(Resources.Analytic31View_Analytic31View_Сохранение___, BackInfoType.Save);
        }

        #endregion

        #region Show Project management

        private String showProject(object a) {
            // The argument from the data store's dialog hook is ignored; null is always passed on.
            return ShowProjectDialogEx(null);
        }

        private void disConnectAsync() {
            try {
                // Reads the connection once into a local, so the null check and the Disconnect
                // call use the same object; a null connection does nothing, and any exception from
                // Disconnect is swallowed.
                var conn = ActiveConnection;
                conn?.Connection.Disconnect();
            } catch (Exception) {
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Дополнительный поиск пиков в активном канале 3D
        /// </summary>
        private Boolean ADD3D_CanExecut(FixChannel3D channel) {
            // True only when the channel's name equals the remembered oldValid3DChannelName; a
            // renamed or different channel disables the command.
            return channel.Name == oldValid3DChannelName;
        }

        #endregion

        #endregion

        #region private void ShowMSDSpectrToUserControl(Int32 index)

        /// <summary>
        /// Parses one text record; null means the line is not a sample.
        /// </summary>
        internal class RadioSample {
            public static RadioSample CreateFromString(string value) {
                // Lines without the marker are not samples and yield null.
                if (!value.Contains("<<<<<")) {
                    return null;
                }

                // The date-time is everything before the first '|'. With no '|', IndexOf gives -1
                // and Substring throws; with '|' at the start, the string is empty and null is
                // returned.
                string dateTimeString = value.Substring(0, value.IndexOf("|"));
                if (!String.IsNullOrEmpty(dateTimeString)) {
                    var radioSample = new RadioSample() { DateTime = ParseDateTime(dateTimeString) };
                    // Values[0] is not used, values[1] is the time, and values from index 2 on are
                    // the counts.
                    var values = ParseValues(value.Substring(value.IndexOf("<<<<<") + "<<<<<".Length));
                    var intensityValues = values.Skip(2).ToArray();

                    radioSample.Time = values[1];
                    // Each count is divided by the time as a double: time 4 and count 10 give 2.5.
                    // With time 0, a nonzero count gives Infinity and a zero count gives NaN.
                    radioSample.Data = intensityValues.Select(a => a / (double)radioSample.Time).ToArray();

                    return radioSample;
                } else {
                    return null;
                }
            }

            /// <summary>
            /// Expects the shape year-month-day hour:minute:second.fraction; each field is cut
            /// between the separators found in turn.
            /// </summary>
            private static DateTime ParseDateTime(string value) {
                int sepIndex1 = value.IndexOf("-");
                int sepIndex2 = value.IndexOf("-", sepIndex1 + 1);
                int sepIndex3 = value.IndexOf(" ", sepIndex2 + 1);
                int sepIndex4 = value.IndexOf(":", sepIndex2 + 1);
                int sepIndex5 = value.IndexOf(":", sepIndex4 + 1);
                int sepIndex6 = value.IndexOf(".", sepIndex5 + 1);

                int year = GetValue(value, 0, sepIndex1);
                int month = GetValue(value, sepIndex1 + 1, sepIndex2);
                int day = GetValue(value, sepIndex2 + 1, sepIndex3);
                int hour = GetValue(value, sepIndex3 + 1, sepIndex4);
                int minute = GetValue(value, sepIndex4 + 1, sepIndex5);
                int second = GetValue(value, sepIndex5 + 1, sepIndex6);
                // The fraction is read as a whole number of milliseconds, so ".5" gives 5 ms, not
                // 500. A value above 999 makes the DateTime constructor throw.
                int milisecond = GetValue(value, sepIndex6 + 1, value.Length);

                return new DateTime(year, month, day, hour, minute, second, milisecond);
            }

            /// <summary>
            /// Reads little-endian 16-bit values: bytes 0A 00 give 10.
            /// </summary>
            private static ushort[] ParseValues(string value) {
                var arr = StringToByteArray(value.Replace(" ", ""));
                var list = new List<ushort>();

                for (int i = 1; i < arr.Length; i += 2) {
                    var val = (ushort)((ushort)(arr[i] << 8) | arr[i - 1]);
                    // A zero in the first two values (i equal to 1 or 3) is kept; a zero from the
                    // third value on ends the list, and everything after it is dropped. A trailing
                    // odd byte is never read.
                    if (val == 0 && i > 3) {
                        break;
                    }

                    list.Add(val);
                }

                return list.ToArray();
            }

            private static byte[] StringToByteArray(string hex) {
                // Takes two hex digits at each even index; an odd-length string makes the last
                // Substring throw, and a non-hex pair throws FormatException.
                return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
            }

            private static int GetValue(string value, int startIndex, int endIndex) {
                // The end index is exclusive. A missing separator gives index -1, which produces a
                // negative length and an exception.
                return Int32.Parse(value.Substring(startIndex, endIndex - startIndex), CultureInfo.InvariantCulture);
            }

            public DateTime DateTime { get; set; }
            public UInt16 Time { get; set; }
            public Double[] Data { get; set; }
        }

        /// <summary>
        /// Immutable once constructed; the setters are private.
        /// </summary>
        internal class MSDSpectrParam {
            public MSDSpectrParam(IMSData msdData, double start, double end, bool signal, bool needProfile) {
                MsdData = msdData;
                Start = start;
                End = end;
                IsSignal = signal;
                NeedProfile = needProfile;
            }

            public Boolean NeedProfile { get; private set; }

            public Double Start { get; private set; }
            public Double End { get; private set; }
            public IMSData MsdData { get; private set; }
            public Boolean IsSignal { get; private set; }

            public Boolean IsSame(MSDSpectrParam p) {
                // Start and End match within Double.Epsilon, which in practice means exact
                // equality, and the data must be the same reference. IsSignal and NeedProfile play
                // no part, so requests differing only in those count as the same.
                return Utils.IsSame(Start, p.Start, Double.Epsilon) && Utils.IsSame(End, p.End, Double.Epsilon) && MsdData == p.MsdData;
            }
        }

        #endregion

        /// <summary>
        /// Exposes IsCanceled as a method that can be passed where a delegate is expected.
        /// </summary>
        private Boolean get_IsCanceled() {
            return IsCanceled;
        }

        #region Backgound Add 3D

        private void BackgroundSaveProject() {
            // The progress display gets _backgroundWorkerEx.Cancel as its cancel action.
            ShowProgress(Resources.Analytic31View_BackgroundSaveGrad_Сохранение___, null, _backgroundWorkerEx.Cancel);
        }

        #endregion

        #region IViwer' Открытие

        private void on_firstRecordMove(object param) {
            UserMove(Navigation.MoveFirst);
        }

        private void on_pageLeftMove(object param) {
            // Page-left uses the same MovePrev step as the single-record move.
            UserMove(Navigation.MovePrev);
        }

        private void on_leftRecordMove(object param) {
            UserMove(Navigation.MovePrev);
        }

        private void on_rightRecordMove(object param) {
            UserMove(Navigation.MoveNext);
        }

        private void on_pageRightMove(object param) {
            // Page-right jumps to the last record through MoveLast.
            UserMove(Navigation.MoveLast);
        }
        #endregion
    }
}
