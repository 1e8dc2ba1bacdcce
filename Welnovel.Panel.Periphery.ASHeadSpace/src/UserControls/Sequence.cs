/*
 * User control that edits the vial list of an ASModel and keeps derived values in step with it.
 * Setting the model binds its EndTime and HaveVialError onto the shared ASModelHelper.Helper. Each
 * EndTime change recompiles the model to update TotalBytes, and HaveVialError changes refresh the
 * title colour. Vial and collection changes are re-announced as ReShowEnd notifications, so
 * bindings that depend on group boundaries run again. Add, remove and compile commands work on the
 * current ASModel, so it must be set first. StartSequence and StopSequence events drive
 * TimeTicker, which updates CurTime.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Periphery.Common.Ui.UserControls;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.Periphery.Common.Ui;
using ASCommon.Classes;


namespace Welnovel.Panel.Periphery.ASHeadSpace.UserControls
{
    using Logger = Welnovel.Panel.Periphery.ASCommon.Logger;

    public partial class Sequence : UserControl, INotifyPropertyChanged, IControl, IPluginControl
    {
        /// <summary>
        /// Property name used in change notifications for AllTime.
        /// </summary>
        public const string AllTimeStr = "AllTime";

        private ASModel _asModel;
        private int _totalBytes;

        [Localizable(false)]
        public ASModel ASModel
        {
            get { return _asModel; }
            set
            {
                _asModel = value;
                if (value != null)
                {
                    var binding = new Binding("EndTime") { Source = value };
                    BindingOperations.SetBinding(ASModelHelper.Helper, Helper.EndTimeProperty, binding);
                    binding = new Binding("HaveVialError") { Source = value };
                    BindingOperations.SetBinding(ASModelHelper.Helper, Helper.HaveVialErrorProperty, binding);
                    var dpd = DependencyPropertyDescriptor.FromProperty(Helper.EndTimeProperty, typeof(Helper));
                    dpd.RemoveValueChanged(ASModelHelper.Helper, EndTimeChanged);
                    dpd.AddValueChanged(ASModelHelper.Helper, EndTimeChanged);
                    dpd = DependencyPropertyDescriptor.FromProperty(Helper.HaveVialErrorProperty, typeof(Helper));
                    dpd.RemoveValueChanged(ASModelHelper.Helper, HaveVialErrorChanged);
                    dpd.AddValueChanged(ASModelHelper.Helper, HaveVialErrorChanged);
                }

                BuildDefaultAction();
            }
        }

        private void HaveVialErrorChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("TitleForeground");
        }

        /// <summary>
        /// A negative EndTime is ignored. Otherwise the model is compiled with the new or the old
        /// compile path, chosen by ModelCommon.NewCompile, and TotalBytes becomes the length of the
        /// compiler's Array on the same compiler instance.
        /// </summary>
        private void EndTimeChanged(object sender, EventArgs e)
        {
            if (ASModelHelper.Helper.EndTime < 0)
                return;

            if (ASModel == null)
            {
                TotalBytes = 0;
                return;
            }

            var compiler = new ASHSCompiler();

            if (ModelCommon.NewCompile)
                compiler.CompileEx(ASModel);
            else
                ((ASHeadSpaceCompiler)compiler).Compile(ASModel);
            TotalBytes = ((ASHeadSpaceCompiler)compiler).Array.Length;
        }

        public int TotalBytes
        {
            get { return _totalBytes; }
            set
            {
                _totalBytes = value;
                OnPropertyChanged("TotalBytes");
            }
        }


        /// <summary>
        /// The value itself is never changed here. Notifications under ReShowEndStr only make
        /// bindings on this name evaluate again.
        /// </summary>
        public bool ReShowEnd { get; set; }

        private const string ReShowEndStr = "ReShowEnd";

        private int _allTime;

        public int AllTime
        {
            get { return _allTime; }
            set
            {
                _allTime = value;
                OnPropertyChanged(AllTimeStr);
            }
        }

        #region IControl.ChromConfigChanged (IChromatographInfoEx)

        /// <summary>
        /// Rebuilds both selection lists from the current ASStatic counts and announces them.
        /// </summary>
        public void ChromConfigChanged()
        {
            FillChannelStartList();
            FillEvaporatorList();
        }

        private void FillEvaporatorList()
        {
            // Evaporators are numbered from 1 to EvaporatorCount.
            var lst = new List<int>(ASStatic.EvaporatorCount);
            for (var i = 0; i < ASStatic.EvaporatorCount; i++)
                lst.Add(i + 1);
            EvaporatorList = lst;
            OnPropertyChanged("EvaporatorList");

        }

        public IEnumerable<int> EvaporatorList { get; private set; }

        private void FillChannelStartList()
        {
            var lst = new List<int>(ASStatic.ChannelStartCount);
            // The loop is inclusive, so the list holds 0 to ChannelStartCount, which is one more
            // entry than the count. The 0 entry is the value that continues the previous vial's
            // analysis.
            for (var i = 0; i <= ASStatic.ChannelStartCount; i++)
                lst.Add(i);
            ChannelStartList = lst;
            OnPropertyChanged("ChannelStartList");
        }

        public IEnumerable<int> ChannelStartList { get; private set; }


        /// <summary>
        /// Works out a start time for each vial, keeping one running end time per ChannelStart
        /// value in sequencers, so ChannelStart must lie between 0 and 15. A vial starts early
        /// enough that its incubation ends when the previous analysis on its channel ends, but
        /// never before 0. Example on channel 1 with incubation 10 and analysis 5: the first vial
        /// starts at 0 and frees the channel at 15, and the next starts at 5 and frees it at 20.
        /// </summary>
        public void PreCompile()
        {
            var vials = ModelCommon.PreCompile(ASModel.Vials);
            var sequencers = new int[16];
            for (var i = 0; i < sequencers.Length; i++)
                sequencers[i] = 0;
            var ePreCompTime = 0;

            foreach (var vial in vials)
            {
                vial.StartTime = sequencers[vial.ChannelStart] - vial.IncubationTime;
                if (vial.StartTime < 0)
                    vial.StartTime = 0;
                sequencers[vial.ChannelStart] = vial.IncubationTime + vial.StartTime + vial.AnalyseTime;
                ePreCompTime = Math.Max(ePreCompTime, sequencers[vial.ChannelStart]);
            }

            // Each model vial gets the precompiled vial at the same index in its Tag, so the list
            // returned by ModelCommon.PreCompile must hold at least as many items as
            // ASModel.Vials.
            for (var i = 0; i < ASModel.Vials.Count; i++)
                ASModel.Vials[i].Tag = vials[i];

            // The latest end time over all channels.
            PreCompiledEndTime = ePreCompTime;
        }

        private int _preCompiledEndTime;

        public int PreCompiledEndTime
        {
            get { return _preCompiledEndTime; }
            set
            {
                _preCompiledEndTime = value;
                OnPropertyChanged("PreCompiledEndTime");
            }
        }

        public void SetModel<T>(ASBaseModel<T> model) where T : ASStage
        {
            ASModel = model as ASModel;
        }

        private bool _isExecuted;

        /// <summary>
        /// CurTime is notified as well, because its getter depends on _isExecuted.
        /// </summary>
        public bool IsExecuted
        {
            get { return _isExecuted; }
            set
            {
                _isExecuted = value;
                OnPropertyChanged("IsExecuted");
                OnPropertyChanged("CurTime");
            }
        }

        private int _curTime = -1;

        public int CurTime
        {
            // While not executing, the getter returns -1 whatever was stored.
            get
            {
                if (!_isExecuted)
                    return -1;
                return _curTime;
            }
            set
            {
                _curTime = value;
                OnPropertyChanged("CurTime");
            }
        }

        #endregion

        private readonly DataGrid _dGrid;
        /// <summary>
        /// Six minutes in the model's own time units. New vials get this as their default
        /// UserDelay, and a shorter delay triggers the warning.
        /// </summary>
        private static int SafeTime = ModelCommon.Minutes2ASTime(6);
        /// <summary>
        /// Once set, the delay warning is not shown again for this control instance.
        /// </summary>
        private bool IsMessageShown;

        /// <summary>
        /// The grid is taken from the embedded seq control, and its sample-number column, if there
        /// is one, is made read-only.
        /// </summary>
        public Sequence()
        {
            InitializeComponent();
            _dGrid = seq.SequenceDataGrid;

            FillEvaporatorList();
            FillChannelStartList();

            var sampNumber = seq.Columns.OfType<IPassportColumn>().FirstOrDefault(a => a.ColumnType == ColumnType.SampleNumber);
            if (sampNumber != null)
                ((DataGridColumn)sampNumber).IsReadOnly = true;


            Commands = new ASCommands(
                ASHeadSpaceCommands.AddVial,
                ASHeadSpaceCommands.RemoveVial,
                ASHeadSpaceCommands.CompileToClipboard,
                ASHeadSpaceCommands.ModelToClipboard,
                ASHeadSpaceCommands.ModelFromClipboard
                );
        }

        private void BuildDefaultAction()
        {
            SubscribeAllElements();
            OnPropertyChanged("ASModel");
        }

        /// <summary>
        /// Removing the handler before adding it means a vial subscribed more than once still gets
        /// one call per change.
        /// </summary>
        private void Subscribe(ASVial vial)
        {
            vial.PropertyChanged -= AsVialPropertyChanged;
            vial.PropertyChanged += AsVialPropertyChanged;
        }

        /// <summary>
        /// Returns the last starting vial at or before sender, or null if there is none. If sender
        /// is not in the list, it returns the last starting vial of the whole list.
        /// </summary>
        private ASVial GetStartAnalyseVial(ASVial sender)
        {
            ASVial anal = null;
            foreach (var vial in ASModel.Vials)
            {
                if (vial.ChannelStart > 0)
                    anal = vial;
                if (vial == sender)
                    return anal;
            }
            return anal;
        }


        /// <summary>
        /// Does nothing until a model is set. Otherwise it subscribes to the collection and to
        /// every vial already in it, and vials added later are subscribed by AddVialExecuted.
        /// </summary>
        private void SubscribeAllElements()
        {
            if (Common.IsNull(ASModel))
                return;
            ASModel.Vials.CollectionChanged -= AsVialsCollectionChanged;
            ASModel.Vials.CollectionChanged += AsVialsCollectionChanged;
            foreach (var vial in ASModel.Vials)
                Subscribe(vial);
        }

        private void AsVialsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(ReShowEndStr);
        }

        /// <summary>
        /// SumTime and ChannelStart changes can move where analyses end, so bindings on ReShowEnd
        /// run again. A DelayTime change whose UserDelay is below SafeTime shows a warning once,
        /// and only while the sequence is not running.
        /// </summary>
        private void AsVialPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SumTime" || e.PropertyName == "ChannelStart")
                OnPropertyChanged(ReShowEndStr);
            if (e.PropertyName == "DelayTime")
            {
                var vial = (ASVial)sender;
                if (!IsMessageShown && !_isStarted && vial.UserDelay < SafeTime)
                {
                    // One callback only marks the warning as shown, and the other also raises
                    // UserDelay to SafeTime. The flag is set first, so a DelayTime change caused
                    // by that assignment cannot prompt again.
                    ContentHostingService.Confirm(
                        string.Format(Properties.Resources.Sequence_Warning6Message, ModelCommon.ASTime2Minutes(SafeTime)),
                        () =>
                        {
                            IsMessageShown = true;
                        },
                        () =>
                        {
                            IsMessageShown = true;
                            vial.UserDelay = SafeTime;
                        });
                }
            }
        }

        /// <summary>
        /// Returns the lowest vial number from 1 to CountVials not used by the model, or 1 when all
        /// of them are taken. For example, with CountVials 4 and vials 1 and 3, it returns 2.
        /// CountVials must be at least 1, because First on an empty list throws.
        /// </summary>
        private int GetFreeVialNumber()
        {
            int count = ASStatic.Config.CountVials;
            var lst = new List<int>(count);
            for (int i = 0; i < count; i++)
                lst.Add(i + 1);
            var res = lst.First();

            foreach (var vial in ASModel.Vials)
                lst.Remove(vial.VialNumber);
            if (!lst.Any())
                return res;
            return lst.First();
        }


        #region AddVial

        public bool AddVialCanExecute(object parameter)
        {
            // Adding is blocked while the sequence runs and once the model holds CountVials vials.
            return ASModel != null && !_isExecuted && ASModel.Vials.Count < ASStatic.Config.CountVials;
        }

        public void AddVialExecuted(object parameter)
        {
            // The first call commits the cell being edited and the second commits its row, so the
            // last vial's edited values are in place before they are copied.
            _dGrid.CommitEdit();
            _dGrid.CommitEdit();
            var old = ASModel.Vials.LastOrDefault();
            var host = ASStatic.Host;
            ASVial newVial;
            if (!Common.IsNull(old))
            {
                // The new vial copies the last vial's timings, evaporator, ChannelStart and delay,
                // so by default it joins the same analysis group. Its sample info is derived from
                // the old one.
                newVial = new ASVial(GetFreeVialNumber(), old.IncubationTime, old.AnalyseTime);
                newVial.EvaporatorNumber = old.EvaporatorNumber;
                newVial.ChannelStart = old.ChannelStart;
                newVial.SampleInfo = ASStatic.NewSampleInfoEx(host, old.SampleInfo);
                newVial.UserDelay = old.DelayTime;
            }
            else
            {
                // The first vial gets 30 minutes incubation, 1 minute analysis, the first
                // evaporator, a new analysis group (ChannelStart 1) and the SafeTime delay.
                newVial = new ASVial(GetFreeVialNumber(), ModelCommon.Minutes2ASTime(30), ModelCommon.Minutes2ASTime(1))
                {
                    EvaporatorNumber = EvaporatorList.First(),
                    ChannelStart = 1,
                    SampleInfo = host.NewSampleInfo(),
                    UserDelay = SafeTime
                };
            }
            Subscribe(newVial);
            // Adding to the collection raises CollectionChanged, which re-announces ReShowEnd. The
            // new row is then selected.
            ASModel.Vials.Add(newVial);
            _dGrid.SelectedItem = newVial;
        }

        #endregion
        #region RemoveVial


        public bool RemoveVialCanExecute(object parameter)
        {
            return _dGrid != null && !_isExecuted && _dGrid.Items.Count > 0;
        }

        /// <summary>
        /// Pending edits are cancelled, not committed. With no selection, the last vial is removed.
        /// </summary>
        public void RemoveVialExecuted(object parameter)
        {
            _dGrid.CancelEdit();
            _dGrid.CancelEdit();
            // The targets are copied into a separate list, so removing vials, which can change
            // SelectedItems, does not alter the collection being iterated.
            var lst = new List<object>();
            var model = ASModel;
            if (_dGrid.SelectedItems == null || _dGrid.SelectedItems.Count == 0)
                lst.Add(model.Vials.Last());
            else
                lst.AddRange(_dGrid.SelectedItems.Cast<object>());

            foreach (var sel in lst)
                model.Vials.Remove(sel as ASVial);
        }

        #endregion
        #region CompileToClipboard

        /// <summary>
        /// With the new compile path, the compiled length and the compiled time line are also
        /// written to the log.
        /// </summary>
        public void CompileToClipboard()
        {
            if (ModelCommon.NewCompile)
            {
                var compiler = new ASHSCompiler();
                compiler.CompileToClipboardEx(ASModel);
                if (ASModel.IsSleepCompile)
                    Logger.Write("************************************Глючные Петины слипы****************************");
                Logger.Write("Методика скомпилирована в буффер обмена. Её длина = {0}", ((ASHeadSpaceCompiler)compiler).Array.Length);
                Logger.FullWrite("*Временная шкала: \r\n{0}", compiler.CompiledTimeLine);
            }
            else
                new ASHeadSpaceCompiler().CompileToClipboard(ASModel);
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Focusing the box and selecting all its text on load lets typing replace the current
        /// value.
        /// </summary>
        private void TextBoxLoaded(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (Common.IsNull(tb))
                return;
            tb.Focus();
            tb.SelectAll();
        }

        #region IControl Members

        public IEnumerable<IPluginCommand> Commands { get; private set; }

        public FrameworkElement Control
        {
            get { return this; }
        }

        public string Title
        {
            get
            {
                return Properties.Resources.Sequence_Title;
            }
        }

        /// <summary>
        /// Uses the error brush only when a model is set and it reports a vial error. This property
        /// is read again whenever HaveVialErrorChanged fires.
        /// </summary>
        public System.Windows.Media.Brush TitleForeground
        {
            get
            {
                if (ASModel != null)
                {
                    if (!ASModel.HaveVialError)
                        return ASStatic.NormalForeground;
                    return ASStatic.ErrorForeground;
                }
                return ASStatic.NormalForeground;

            }
        }


        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }


        #endregion

        #region Redraw

        /// <summary>
        /// Fractional time is cut off by the cast to int.
        /// </summary>
        private void TimeTickerTimeChanged(double time)
        {
            CurTime = (int)time;
        }

        /// <summary>
        /// Gives three points for each vial in seconds: start, end of incubation and end of
        /// analysis, sorted ascending. For example, start 0, incubation 600 and analysis 60 give 0,
        /// 600 and 660.
        /// </summary>
        private IEnumerable<double> GetAllControlTime(IEnumerable<ASVial> asVials)
        {
            var doubleTimeList = new List<double>();

            foreach (var vial in asVials)
            {
                var startTime = ModelCommon.ASTime2Sec(vial.StartTime);
                var incubationTime = ModelCommon.ASTime2Sec(vial.IncubationTime);
                var analyzeTime = ModelCommon.ASTime2Sec(vial.AnalyseTime);

                doubleTimeList.Add(startTime);
                doubleTimeList.Add(startTime + incubationTime);
                doubleTimeList.Add(startTime + incubationTime + analyzeTime);
            }

            return doubleTimeList.OrderBy(a => a).ToList();
        }

        /// <summary>
        /// Takes the Min of every time-line range whose type is a send event, converted to seconds.
        /// It returns null when there is no time line.
        /// </summary>
        private IEnumerable<double> GetAllControlTime(RangeLine<int> timeLine)
        {
            if (timeLine != null)
            {
                return timeLine.Ranges.Where(range => ASHSCompiler.IsSendEvent(range.RangeType)).Select(range => ModelCommon.ASTime2Sec(range.Min));
            }
            else
                return null;
        }

        /// <summary>
        /// While true, the delay warning in AsVialPropertyChanged is suppressed.
        /// </summary>
        bool _isStarted = false;
        public void Inform(Welnovel.Panel.Periphery.ASCommon.ControlEvent ev)
        {
            // Start hooks the ticker once, by removing before adding, and feeds it control times
            // from the time line or from the vials, depending on the compile mode. Stop unhooks
            // it, stops it and resets CurTime to -1.
            switch (ev)
            {
                case Welnovel.Panel.Periphery.ASCommon.ControlEvent.StartSequence:
                    _isStarted = true;
                    TimeTicker.Instance.TimeChanged -= TimeTickerTimeChanged;
                    TimeTicker.Instance.TimeChanged += TimeTickerTimeChanged;
                    TimeTicker.Instance.Start(ModelCommon.NewCompile
                                                  ? GetAllControlTime(ASModel.TimeLine)
                                                  : GetAllControlTime(ASModel.Vials));
                    break;
                case Welnovel.Panel.Periphery.ASCommon.ControlEvent.StopSequence:
                    _isStarted = false;
                    TimeTicker.Instance.TimeChanged -= TimeTickerTimeChanged;
                    TimeTicker.Instance.Stop();
                    CurTime = -1;

                    break;
            }
        }       

        /// <summary>
        /// Redraw always returns true. Raising it on each selection change only makes its bindings
        /// evaluate again.
        /// </summary>
        private void DGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnPropertyChanged("Redraw");
        }

        public bool Redraw
        {
            get { return true; }
        }

        #endregion
    }
}
