/*
 * Shows the selected MSD peak alongside peaks found in related channels and lists each one's area
 * as a percentage of the largest area. When the selected peak changes, Render clears the chart,
 * clones the peak and its channel as the first series, then calls GetAddChannels for extra
 * channels and FindPeak for the matching peak in each, colouring them from the default palette
 * after its first colour. UpdateMassInfos builds one MassInfo row per shown peak, measured against
 * the largest-area peak. Chart edits go through SavePeaks and then update the rows' maximum.
 * GetAddChannels and FindPeak are called during Render and SavePeaks after edits, so they need to
 * be assigned before a peak is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    /// <summary>
    /// Interaction logic for MSDComponentGraph.xaml
    /// </summary>
    public partial class MSDComponentGraph : UserControl, IAnalytic31ViewControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Follows the selected peak of the DataContext; its Changed event triggers Render.
        /// </summary>
        private readonly SelectedPeakBind _selectedPeakBind = new SelectedPeakBind();
        /// <summary>
        /// Peaks FindPeak located in the additional channels; rebuilt on every Render and used for
        /// the area ratios.
        /// </summary>
        private List<Peak> SupportPeaks = new List<Peak>();
        private List<Channel> SupportChannels = new List<Channel>();
        /// <summary>
        /// Clone of the selected peak shown as the first series; stays null when nothing could be
        /// rendered, which also disables the undo command.
        /// </summary>
        private Peak MainPeak;
        private PeakWrapper MainPeakWrapper;
        private MassInfo[] _massInfos = new MassInfo[0];
        /// <summary>
        /// The original selected peak, not the clone; undo and edit tracking use it to reach the
        /// real owning channel.
        /// </summary>
        private Peak _renderPeak;
        private bool _isFakeMainPoints;
        /// <summary>
        /// The palette minus its first colour, which is reserved for the main peak's series and
        /// row.
        /// </summary>
        private readonly System.Windows.Media.Color[] _addColor;

        public MSDComponentGraph()
        {
            InitializeComponent();
            CreateCommands();
            _selectedPeakBind.Changed += _selectedPeakBind_Changed;
            _addColor = DefColors.Colors.Skip(1).ToArray();
            _graph.CanEdit += CanEditPeak;
            _graph.PeakEdited += GraphPeakEdited;
            _graph.IsMsdComponentsView = true;
            _graph.ViewAllY();
            DataContextChanged += MsdComponentGraphDataContextChanged;
        }

        /// <summary>
        /// Only an edit of the main clone marks the original channel as edited; support-peak edits
        /// are recorded through their own IsPointsEdited flags, which SaveSupportPeaks reads.
        /// </summary>
        void GraphPeakEdited(Peak peak)
        {
            if (peak == MainPeak)
            {
                var owner = _renderPeak.FindOwner<Channel>();
                if (owner != null) owner.IsPeakPointsEdited = true;
            }            
            SaveSupportPeaks();
        }

        public Func<Peak, Channel[]> GetAddChannels { get; set; }
        public FindPeakDelegate FindPeak { get; set; }
        public SaveUserCorrectedPeaks SavePeaks { get; set; }

        public bool IsFakeMainPoints
        {
            get { return _isFakeMainPoints; }
            set { _isFakeMainPoints = value; OnPropertyChanged("IsFakeMainPoints"); }
        }

        void SaveSupportPeaks()
        {
            // Only support peaks whose points the user changed are passed on, together with the
            // main peak and whichever peak supplies its points.
            var userePeaks = SupportPeaks.Where(a => a.IsPointsEdited).ToArray();
            SavePeaks(MainPeakWrapper.MainPeak, MainPeakWrapper.PeakWithPoints, userePeaks);
            RefreshMassInfos();
        }

        void _selectedPeakBind_Changed(object arg1, string arg2)
        {
            Render(_selectedPeakBind.SelectedPeak);
        }

        void MsdComponentGraphDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            View = DataContext as IAnalytic31ViewGui;
            _selectedPeakBind.Bind(DataContext);
        }

        public IAnalytic31ViewGui View { get; set; }

        public MassInfo[] MassInfos
        {
            get
            {
                return _massInfos;
            }
            private set
            {
                _massInfos = value;
                OnPropertyChanged("MassInfos");
            }
        }

        /// <summary>
        /// State is reset first, so an early return or an exception leaves an empty chart and,
        /// through finally, an empty MassInfos list.
        /// </summary>
        void Render(Peak peak)
        {
            try
            {
                _renderPeak = peak;
                MainPeak = null;
                MainPeakWrapper = null;
                _graph.Channels.Clear();
                SupportPeaks.Clear();
                SupportChannels.Clear();

                var view = View;
                if (peak == null || view == null) return;

                var channel = peak.FindOwner<Channel>();
                if (channel == null || !channel.IsMsdChannel())
                    return;

                // The cloned channel carries only the sample data and name, so the chart can show
                // it with just the clone peak without touching the original channel's peaks.
                var channelClone = Clone(channel);
                var wrapper = MainPeakWrapper = Clone(peak);
                // Returning here leaves MainPeak null, so UpdateMassInfos produces no rows.
                if (wrapper.MainPeak.Points == null) return;
                MainPeak = wrapper.MainPeak;
                channelClone.Peaks = new Peaks() { MainPeak };
                // Tag takes the first identification's mass or 0 converted to the same type, so
                // PeakWrapper.Mass can read it back as a double.
                MainPeak.Tag = MainPeak.MsdIdentifications.Any() ? MainPeak.MsdIdentifications[0].Mass : 0;
                _graph.Channels.Add(new ChannelWrapper(channelClone));

                var addPeaks = GetAddChannels(peak);
                int counter = 0;
                // The search point is the retention time when set, otherwise the time of the
                // peak's top point.
                var top = peak.Retention.Time.Value ?? peak.Points.Top.Time;
                foreach (var channelItem in addPeaks)
                {
                    SupportChannels.Add(channelItem);
                    channelItem.Markers = channel.Markers;
                    // Each additional channel must already hold at least one peak whose Tag is a
                    // double mass; otherwise the cast throws and the exception handler below logs
                    // it.
                    var mass = (double)channelItem.Peaks[0].Tag;
                    Peak peakitem = null;

                    // A null result still shows the channel, but it adds no support peak and no
                    // ratio row.
                    peakitem = FindPeak(channelItem, peak, mass, top);
                    if (peakitem != null)
                    {
                        channelItem.Peaks.Add(peakitem);
                        SupportPeaks.Add(peakitem);
                    }

                    // Colours cycle through the palette: with a four-colour _addColor, the fifth
                    // channel gets index 4 % 4 = 0 again.
                    _graph.Channels.Add(new ChannelWrapper(channelItem)
                    {
                        Color = _addColor[counter++ % _addColor.Length]
                    });
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown; finally still fits the view and rebuilds
                // the rows.
                StaticLog.Log(e);
            }
            finally
            {
                _graph.ViewAll();
                UpdateMassInfos();
            }
        }

        /// <summary>
        /// The main row uses palette colour 0 and support rows follow the same colour cycle as
        /// Render, in SupportPeaks order.
        /// </summary>
        void UpdateMassInfos()
        {
            var massList = new List<MassInfo>();
            if (MainPeak != null)
            {
                var maxPeak = SelectMax(MainPeakWrapper, SupportPeaks);
                massList.Add(new MassInfo(maxPeak, MainPeakWrapper, Analytic31.CommonClasses.UI.DefColors.Colors[0]));

                int counter = 0;
                foreach (var peak in SupportPeaks)
                {
                    massList.Add(new MassInfo(maxPeak, new PeakWrapper(peak), _addColor[counter++ % _addColor.Length]));
                }
            }
            MassInfos = massList.ToArray();
        }

        /// <summary>
        /// Unlike UpdateMassInfos, keeps the existing rows and only swaps their reference peak,
        /// since edits can change which peak has the largest area.
        /// </summary>
        void RefreshMassInfos()
        {
            if (MainPeak == null) return;
            var maxPeak = SelectMax(MainPeakWrapper, SupportPeaks);
            foreach (var item in MassInfos)
            {
                item.SetMaxPeak(maxPeak);
            }
        }

        public PeakWrapper SelectMax(PeakWrapper mainPeak, IList<Peak> supportPeaks)
        {
            var result = mainPeak;

            foreach (var item in supportPeaks)
            {
                if (item.Calculation.Area > result.Area)
                {
                    result = new PeakWrapper(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Copies only the sample start time, data, frequency and name; peaks and markers are not
        /// carried over, so Render assigns the peak list itself.
        /// </summary>
        private Channel Clone(Channel channel)
        {
            var clone = new Channel()
            {
                Samples =
                {
                    StartTime = channel.Samples.StartTime,
                    Data = channel.Samples.Data,
                    Frequency = channel.Samples.Frequency
                },
                Name = channel.Name
            };
            return clone;
        }
        /// <summary>
        /// The edited flag comes from the owning channel, which Render has already checked to be
        /// non-null. When the selected peak has no points, the nearest non-permanent peak with
        /// points in the same channel lends its points, and is stored as FakePeak so areas come
        /// from it.
        /// </summary>
        private PeakWrapper Clone(Peak peak)
        {

            var clone = new Peak(peak);
            clone.Points = peak.Points;
            clone.IsPointsEdited = peak.FindOwner<Channel>().IsPeakPointsEdited;
            PeakWrapper wrapper = new PeakWrapper(clone);

            IsFakeMainPoints = clone.Points == null;
            if (IsFakeMainPoints)
            {
                var channel = peak.FindOwner<Channel>();
                if (channel != null)
                {
                    if (peak.Retention.Time.Value != null)
                    {
                        var farPeak = FindNearestPeak((double)peak.Retention.Time.Value, channel.Peaks);
                        if (farPeak != null)
                        {
                            clone.Points = farPeak.Points;
                            wrapper.FakePeak = farPeak;
                        }
                    }
                }
            }

            return wrapper;
        }

        /// <summary>
        /// Compares top-point times: for time 5.0 and tops at 4.2 and 5.5, the 5.5 peak wins (0.5
        /// against 0.8). Ties keep the first match, and null is returned when no peak qualifies.
        /// </summary>
        private Peak FindNearestPeak(double time, Peaks peaks)
        {
            Peak nearestPeak = null;
            double diff = 0;

            foreach (var item in peaks.Where(a => !a.IsPermanent && a.Points != null))
            {
                var localDiff = System.Math.Abs(item.Points.Top.Time - time);
                if (nearestPeak == null || localDiff < diff)
                {
                    nearestPeak = item;
                    diff = localDiff;
                }
            }

            return nearestPeak;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Поля заполняются в xaml")]
        protected void OnPropertyChanged(
          [Localizable(false)] string propertyName)
        {
            PropertyChangedEventHandler eventHandler = this.PropertyChanged;
            if (eventHandler == null)
                return;
            eventHandler((object)this, new PropertyChangedEventArgs(propertyName));
        }

        public void Refresh()
        {
            Render(_selectedPeakBind.SelectedPeak);
        }

        /// <summary>
        /// Blocks deleting and creating peaks on this view; every other edit action is allowed.
        /// </summary>
        bool CanEditPeak(string arg)
        {
            if (arg == "Peak.Delete" || arg == "Peak.Create")
                return false;

            return true;
        }

        void CreateCommands()
        {
            UndoCorrectedPeak = Analytic31Command.CreateCommand(UndoCorrectedPeakExecute, UndoCorrectedPeakCanExecute, "UndoIcon", "DisabledUndoIcon", Properties.Resources.MSDComponentGraph_CreateCommands_Отменить_ручную_разметку, Analytic31CommandType.Standart);
        }

        /// <summary>
        /// Clears the user-chosen support peaks, resets the edited flags on the original peak and
        /// channel, asks FindPeak again with -1 as the mass, and re-renders. Without a retention
        /// time only the support peaks are cleared before re-rendering.
        /// </summary>
        void UndoCorrectedPeakExecute(object obj)
        {
            MainPeak.SetUserSupportPeaks(null);
            var channel = _renderPeak.FindOwner<Channel>();

            if (channel != null)
            {
                if (_renderPeak.Retention.Time.Value != null)
                {
                    channel.IsPeakPointsEdited = false;
                    _renderPeak.IsPointsEdited = false;
                    var top = (double)_renderPeak.Retention.Time.Value;
                    var peack = FindPeak(channel, _renderPeak, -1, top);
                    if (peack != null)
                    {
                        _renderPeak.Points = peack.Points;
                    }
                }
            }
            
            Render(_renderPeak);
        }

        bool UndoCorrectedPeakCanExecute(object obj)
        {
            // The null check on MainPeak guards both conditions.
            return MainPeak != null && (MainPeak.IsPointsEdited || MainPeak.GetUserSupportPeaks() != null);
        }

        public IAnalytic31Command UndoCorrectedPeak { get; set; }
    }

    /// <summary>
    /// Searches channel for a peak matching etalonPeak near time top; undo passes -1 as medianMass.
    /// </summary>
    public delegate Peak FindPeakDelegate(Channel channel, Peak etalonPeak, double medianMass, double top);

    public class PeakWrapper
    {
        public PeakWrapper(Peak peak)
        {
            MainPeak = peak;
        }

        /// <summary>
        /// Tag must hold a boxed double, as Render stores it, or the cast throws.
        /// </summary>
        public double Mass { get { return (double)MainPeak.Tag; } }
        public Peak MainPeak { get; private set; }
        public Peak FakePeak { get; set; }
        public double Area
        {
            get
            {
                if (FakePeak == null)
                    return MainPeak.Calculation.Area;

                return FakePeak.Calculation.Area;
            }

        }
        public Peak PeakWithPoints { get { return FakePeak ?? MainPeak; } }
    }

    /// <summary>
    /// One row comparing a peak's area with the current largest-area peak, with the brush of its
    /// series.
    /// </summary>
    public class MassInfo : INotifyPropertyChanged
    {
        private readonly PeakWrapper _peak;
        private PeakWrapper _main;

        public MassInfo(PeakWrapper main, PeakWrapper peak, System.Windows.Media.Color color)
        {
            _main = main;
            _peak = peak;
            Color = new System.Windows.Media.SolidColorBrush(color);
        }

        public void SetMaxPeak(PeakWrapper peak)
        {
            _main = peak;
            // MainArea and Text depend on _main, so replacing it notifies bound views.
            OnPropertyChanged("");
        }

        public System.Windows.Media.Brush Color { get; private set; }

        public double Mass { get { return _peak.Mass; } }
        public double Area { get { return _peak.Area; } }
        public double MainArea { get { return _main.Area; } }



        [Localizable(false)]
        public string Text
        {
            get
            {                
                // Mass 57, Area 30 and MainArea 120 give the ratio text followed by "(57.00) =
                // 25.00"; a zero MainArea gives Infinity or NaN instead of throwing.
                return string.Format("{0} ({1:F2}) = {2:F2}", Properties.Resources.MassInfo_Text_Отношение ,Mass, 100 * Area / MainArea);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
