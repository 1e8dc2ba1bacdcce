/*
 * Edits peak-integration settings held in a ProcessIntegration against a ChromatogramPackage, both
 * set as dependency properties. The suggest handler filters a cloned chromatogram's channels and
 * runs one process on them through ProcessEngine. Its completion callback fits a straight line of
 * scaled peak width against apex time. Width1 and Width2 are then set on the UI thread from that
 * line at the earliest start and latest end time. Two other handlers copy peak point times into
 * retention times.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Recognition.Process.UI.SubSettings
{
    public partial class IntegrationSettingsEdit : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ProcessIntergrationProperty = DependencyProperty.Register(
            "ProcessIntegration", typeof(ProcessIntegration), typeof(IntegrationSettingsEdit), new PropertyMetadata(default(Model.ProcessIntegration)));

        public static readonly DependencyProperty ChromatogramPackageProperty = DependencyProperty.Register(
            "ChromatogramPackage", typeof(ChromatogramPackage), typeof(IntegrationSettingsEdit), new PropertyMetadata(default( Model.ChromatogramPackage)));

        public IntegrationSettingsEdit()
        {
            InitializeComponent();
        }

        public ProcessIntegration ProcessIntegration
        {
            get { return (ProcessIntegration)GetValue(ProcessIntergrationProperty); }
            set { SetValue(ProcessIntergrationProperty, value); }
        }

        public ChromatogramPackage ChromatogramPackage
        {
            get { return (ChromatogramPackage)GetValue(ChromatogramPackageProperty); }
            set { SetValue(ChromatogramPackageProperty, value); }
        }

        /// <summary>
        /// A plain property, so it cannot be a binding target and raises no change notice. It
        /// chooses channels by matching their IsCustomPeakFind flag.
        /// </summary>
        public Boolean IsMsd { get; set; }

        /// <summary>
        /// ProcessIntegration and ChromatogramPackage must be set before this runs, as their
        /// members are read directly.
        /// </summary>
        private void OnSuggestIntegrationParameters(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only the current widths are copied, with Base zeroed and DisableEvents set. The
            // settings travel in Extras keyed by the type's full name.
            var prInt = new ProcessIntegration
            {
                Width1 = ProcessIntegration.Width1,
                Width2 = ProcessIntegration.Width2,
                Base = 0.0,
                DisableEvents = true
            };

            var proces = new Extras();
            proces.Item(new Extra { Key = typeof(ProcessIntegration).ToString() } ).Value = prInt;

            var pack = new ChromatogramPackage();
            var chr = ChromatogramPackageSerializer.DeepCloneMainChrom(ChromatogramPackage.Chromatogram);
            // The filtered array is taken before Clear, so the chromatogram sent to the engine
            // holds only integrable, unedited channels of the chosen kind. If none match, nothing
            // runs.
            var channl = chr.Channels.Where(a => a.IsIntegrable && !a.IsPeakPointsEdited && a.IsCustomPeakFind==IsMsd).ToArray();
            chr.Channels.Clear();
            foreach(var c in channl)
            {
                chr.Channels.Add(c);
            }
            pack.Chromatogram = chr;
            if (chr.Channels.Any())
                ProcessEngine.Instance.RunAsync(
                new PluginData
                {
                    Package = pack,
                    Processes = new[]{
                        new Model.Process
                            {
                                Id = "Rennodex.Chromatogram.Recognition.Process",
                                Extras = proces
                            }
                    }
                },
                OnAsyncCompleted);
        }

        /// <summary>
        /// A failed run is ignored. The control's properties are written only inside
        /// Dispatcher.BeginInvoke, which queues the change on the control's thread.
        /// </summary>
        private void OnAsyncCompleted(PluginData data, AggregateException exception, string chromatogramId)
        {
            if (exception != null)
                return;

            var channels = data.Package.Chromatogram.Channels.Where(channel => channel.IsIntegrable && !channel.IsPeakPointsEdited).ToArray();


            if (channels.Length == 0)
                return;

            // Builds one point per peak that has Points: X is the apex time and Y is (End minus
            // Begin time) times 30. A peak from 2.0 to 2.1 with apex 2.05 gives (2.05, 3.0).
            var a0 = new[] { (from channel in channels from peak in channel.Peaks select new { channel, peak }).Where(cu => cu.peak.Points != null).Select(cv => new { channel = cv.channel, peak = cv.peak, A = new Point(cv.peak.Points.Top.Time, (cv.peak.Points.End.Time - cv.peak.Points.Begin.Time) * 30.0) }).ToArray() }.First().Select(A => new Point(A.A.X, A.A.Y)).ToArray();
            if (a0.Length == 0)
                return;

            // One peak gives a flat line at its own scaled width. Two or more give a least-squares
            // fit where the slope is cov(X,Y)/var(X). If every apex has the same time, var(X) is
            // zero, so the slope stays zero and the line is flat at the mean scaled width.
            var d0 = a0[0].Y;
            var k0 = 0.0;
            if (a0.Length >= 2)
            {
                var ax = a0.Average(p => p.X);
                var ay = a0.Average(p => p.Y);
                if (a0.Any(p => p.X != a0[0].X))
                    k0 = (a0.Average(p => p.X * p.Y) - ax * ay) / (a0.Average(p => p.X * p.X) - ax * ax);
                d0 = ay - k0 * ax;
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Threshold and Asymmetry are reset to the values of a freshly constructed
                // ProcessIntegration.
                var pi = new ProcessIntegration();
                // With k0 2, d0 0 and channels spanning 0.4 to 10, Width1 is 0.8 and Width2 is 20,
                // each rounded to one decimal.
                ProcessIntegration.Width1 = Math.Round(d0 + k0 * channels.Min(c => c.Samples.StartTime), 1);
                ProcessIntegration.Width2 = Math.Round(d0 + k0 * channels.Max(c => c.Samples.EndTime), 1);
                ProcessIntegration.Threshold = pi.Threshold;
                ProcessIntegration.Asymmetry = pi.Asymmetry;

                // The clamps keep Width1 at least 0.5 and Width2 no smaller than Width1, even when
                // the line slopes down or crosses zero.
                if (ProcessIntegration.Width1 < 0.5)
                    ProcessIntegration.Width1 = 0.5;

                if (ProcessIntegration.Width2 < ProcessIntegration.Width1)
                    ProcessIntegration.Width2 = ProcessIntegration.Width1;
            }));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// For peaks with Points on channels matching IsMsd, copies the Begin and End point times
        /// into Retention, rounded to five decimals. With isOnlyEdited set, only peaks flagged
        /// IsPointsEdited change.
        /// </summary>
        private void UpdatePeakPoints(bool isOnlyEdited)
        {
            var peaks = from channel in ChromatogramPackage.Chromatogram.Channels.Where(a=>a.IsCustomPeakFind == IsMsd)
                            from peak in channel.Peaks
                                where peak.Points != null 
                                select peak;
            foreach (var peak in peaks)
            {
                if (!isOnlyEdited || peak.IsPointsEdited)
                {
                    peak.Retention.BeginTime = Math.Round(peak.Points.Begin.Time, 5);
                    peak.Retention.EndTime = Math.Round(peak.Points.End.Time, 5);
                }                
            }
        }
        private void OnUpdateOnlyEditedPeakPoints(object sender, RoutedEventArgs e)
        {
            UpdatePeakPoints(true);
        }

        private void OnUpdateAllPeakPoints(object sender, RoutedEventArgs e)
        {
            UpdatePeakPoints(false);
        }
    }
}
