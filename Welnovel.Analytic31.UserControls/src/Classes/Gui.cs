/*
 * Holds the interface scaling state that the UI uses through data binding. There is a main
 * multiplier, Mult, and per-area multipliers for left, up, context menu and graph, each passed to
 * SetProperty with the MinMult to MaxMult range. Every change recomputes the combined Full
 * multipliers and the clamped font sizes. The main window's width divided by Mult picks a Small,
 * Medium or Large ViewScale. ShowView turns a stream of special-view requests into the AltView and
 * CtrlView flags, through the AsyncRuner or at once when a hold-Ctrl pattern is seen, and
 * ProcessMouseWheel lets Ctrl plus the wheel step Mult.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary>
    /// GUI setting
    /// </summary>
    public class Gui : BasePropertyChangedDependency
    {
        #region Fields

        /// <summary>
        /// Min font size
        /// </summary>
        public const double MinFontSize = 8.0;

        /// <summary>
        /// Default font size
        /// </summary>
        public const double DefFontSize = 12.0;

        /// <summary>
        /// Max font size
        /// </summary>
        public const double MaxFontSize = 40;

        /// <summary>
        /// View is small
        /// </summary>
        public const double SmallSize = 800;
        /// <summary>
        /// View is normal
        /// </summary>
        public const double MediumSize = 1280;

        /// <summary>
        /// Min gui multiplier 
        /// </summary>
        public const double MinMult = 0.4;
        /// <summary>
        /// Max gui multiplier 
        /// </summary>
        public const double MaxMult = 3.0;
        /// <summary>
        /// Runs ChangeView for requests passed on by ShowView; it is assigned only at the end of
        /// the constructor, so it stays null when there is no Application or main window.
        /// </summary>
        private readonly AsyncRuner _asyncRuner;

        /// <summary>
        /// gui multiplier 
        /// </summary>
        public const string MultStr = "Mult";
        /// <summary>
        /// gui multiplier for left
        /// </summary>
        public const string MultLeftStr = "MultLeft";
        /// <summary>
        /// gui multiplier for left
        /// </summary>
        public const string MultLeftFullStr = "MultLeftFull";
        /// <summary>
        /// gui multiplier for up
        /// </summary>
        public const string MultUpStr = "MultUp";
        /// <summary>
        /// gui multiplier for up
        /// </summary>
        public const string MultUpFullStr = "MultUpFull";
        private double _multUpFull;
        /// <summary>
        /// gui multiplier for context menu
        /// </summary>
        public const string MultContextStr = "MultContext";
        /// <summary>
        /// gui multiplier for context menu
        /// </summary>
        public const string MultContextFullStr = "MultContextFull";
        private double _multContextFull;
        /// <summary>
        /// gui multiplier for graph
        /// </summary>
        public const string MultGraphStr = "MultGraph";
        /// <summary>
        /// gui multiplier for graph
        /// </summary>
        public const string MultGraphFullStr = "MultGraphFull";
        private double _multGraphFull;

        /// <summary>
        /// Main font size
        /// </summary>
        public const string FontSizeStr = "FontSize";
        /// <summary>
        /// Main font size for left
        /// </summary>
        public const string FontSizeLeftStr = "FontSizeLeft";

        /// <summary>
        /// Main font size for graph
        /// </summary>
        public const string FontSizeGraphStr = "FontSizeGraph";
        /// <summary>
        /// Main font size for up
        /// </summary>
        public const string FontSizeUpStr = "FontSizeUp";

        /// <summary>
        /// All multipliers start at 1, the neutral scale that Reset also restores.
        /// </summary>
        private double _mult = 1;
        private double _multLeft = 1;
        private double _multLeftFull = 1;
        private double _multUp = 1;
        private double _multContext = 1;
        private double _multGraph = 1;
        /// <summary>
        /// Only FontSize starts at DefFontSize; the other font sizes are 0 until RecalcFontSize
        /// runs.
        /// </summary>
        private double _fontSize = DefFontSize;
        private ViewScale _viewScale;
        private double _fontSizeLeft;
        private double _fontSizeUp;
        private double _fontSizeGraph;

        /// <summary>
        /// Last request accepted by ShowView, used to drop a repeated request for the same view.
        /// </summary>
        private SpecialViews _lastView;

        /// <summary>
        /// Length, in milliseconds, of the window in which ShowView collects requests into _cliked.
        /// </summary>
        private const double HoldCtrlTiming = 1000.0;
        /// <summary>
        /// Request pattern that switches straight to CtrlView when _cliked ends with it inside the
        /// timing window.
        /// </summary>
        private readonly SpecialViews[] _holdCtrlSequence = new[]
                { SpecialViews.CtrlView, SpecialViews.None, SpecialViews.CtrlView, SpecialViews.None };
        /// <summary>
        /// Requests recorded by ShowView; every ChangeView call clears it.
        /// </summary>
        private readonly List<SpecialViews> _cliked = new List<SpecialViews>();
        private readonly Stopwatch _stopwatch = new Stopwatch();

        #endregion

        #region Constructor

        /// <summary />
        public Gui()
        {
            // Without a running Application nothing is set up, and the font sizes keep their field
            // values.
            var app = System.Windows.Application.Current;
            if (app == null)
                return;

            var wnd = app.MainWindow;

            // Font sizes are computed even without a main window, but the width binding, the
            // visibility bindings and the AsyncRuner are not.
            RecalcFontSize();

            if (wnd == null)
                return;
            // Tracking the main window's ActualWidth makes each resize run ViewWidthChanged and so
            // RecalcViewScale.
            BindingOperations.SetBinding(this, ViewWidthProperty, new Binding("ActualWidth")
            {
                Source = wnd,
                Mode = BindingMode.OneWay,
            });

            // CtrlViewVisibility and AltViewVisibility follow this object's own flags through
            // BoolToVisibility, so XAML can bind to a Visibility directly.
            BindingOperations.SetBinding(this, CtrlViewVisibilityProperty, new Binding("CtrlView")
            {
                Source = this,
                Mode = BindingMode.OneWay,
                Converter = Converters.BoolToVisibility
            });

            BindingOperations.SetBinding(this, AltViewVisibilityProperty, new Binding("AltView")
            {
                Source = this,
                Mode = BindingMode.OneWay,
                Converter = Converters.BoolToVisibility
            });
                 
           _asyncRuner = new AsyncRuner(ChangeView, false, 100) { Timeout = 250 };
        }

        private double MakeInRange(double value)
        {
            if (double.IsNaN(value))
                return 1.0;

            return Math.Max(Math.Min(MaxMult, value), MinMult);
        }

        #endregion

        #region Public methods

        /// <summary />

        public void RegisterInStorage(UniversalStorage storage)
        {
            // Each multiplier is registered under its resource path with a getter and with a
            // setter that casts the stored object to double. blockPropertyChanged is held for the
            // whole batch, and afterwards one OnPropertyChanged with an empty name is raised; by
            // the INotifyPropertyChanged convention, an empty name means all properties changed.
            blockPropertyChanged = true;
            storage.Register(Resources.InterfaceMultiplierPath,
                             () => Mult,
                             a => Mult = (double)a,
                             null);

            storage.Register(Resources.InterfaceMultiplierLeftPath,
                             () => MultLeft,
                             a => MultLeft = (double)a,
                             null);

            storage.Register(Resources.InterfaceMultiplierUpPath,
                             () => MultUp,
                             a => MultUp = (double)a,
                             null);

            storage.Register(Resources.InterfaceMultiplierContextPath,
                 () => MultContext,
                 a => MultContext = (double)a,
                 null);

            storage.Register(Resources.InterfaceMultiplierGraphPath,
                () => MultGraph,
                a => MultGraph = (double)a,
                null);
            blockPropertyChanged = false;
            OnPropertyChanged(string.Empty);
        }

        /// <summary />
        public void Reset()
        {
            // Each setter in the chain still runs and recalculates when its value changes; the
            // individual notifications are held back and replaced by one empty-name change.
            blockPropertyChanged = true;
            MultContext = MultGraph = MultUp = MultLeft = Mult = 1.0;
            blockPropertyChanged = false;
            OnPropertyChanged(string.Empty);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// gui multiplier
        /// </summary>
        public double Mult
        {
            get { return _mult; }
            set
            {
                // The recalculations run only when SetProperty returns true. Mult alone also
                // triggers RecalcViewScale, because the view scale divides the width by it.
                if (!SetProperty(ref _mult, value, MultStr, MinMult, MaxMult))
                    return;
                RecalcFontSize();
                RecalcViewScale();
            }
        }

        /// <summary>
        /// gui multiplier
        /// </summary>
        public double MultLeft
        {
            get { return _multLeft; }
            set
            {
                // Area multipliers change only the Full products and font sizes via
                // RecalcFontSize; the view scale depends on Mult alone.
                if(!SetProperty(ref _multLeft, value, MultLeftStr, MinMult, MaxMult))
                    return;
                RecalcFontSize();
            }
        }

        /// <summary>
        /// gui multiplier
        /// </summary>
        public double MultLeftFull
        {
            get { return _multLeftFull; }
            // Written only by RecalcFontSize as Mult times MultLeft, with no range arguments. A
            // product of two values in [0.4, 3] lies in [0.16, 9].
            private set { SetProperty(ref _multLeftFull, value, MultLeftFullStr); }
        }

        /// <summary>
        /// gui multiplier
        /// </summary>
        public double MultUp
        {
            get { return _multUp; }
            set
            {
                if (!SetProperty(ref _multUp, value, MultUpStr, MinMult, MaxMult))
                    return;
                RecalcFontSize();
            }
        }

        /// <summary>
        /// gui multiplier
        /// </summary>
        public double MultUpFull
        {
            get { return _multUpFull; }
            // Although the setter is public, RecalcFontSize overwrites this with Mult times MultUp
            // whenever a multiplier changes.
            set { SetProperty(ref _multUpFull, value, MultUpFullStr); }
        }

        /// <summary>
        /// gui multiplier
        /// </summary>
        public double MultContext
        {
            get { return _multContext; }
            set
            {
                if (!SetProperty(ref _multContext, value, MultContextStr, MinMult, MaxMult))
                    return;
                RecalcFontSize();
            }
        }

        /// <summary>
        /// gui multiplier full
        /// </summary>
        public double MultContextFull
        {
            get { return _multContextFull; }
            set { SetProperty(ref _multContextFull, value, MultContextFullStr); }
        }

        /// <summary>
        /// gui multiplier
        /// </summary>
        public double MultGraph
        {
            get { return _multGraph; }
            set
            {
                if (!SetProperty(ref _multGraph, value, MultGraphStr, MinMult, MaxMult))
                    return;
                RecalcFontSize();
            }
        }

        /// <summary>
        /// gui multiplier
        /// </summary>
        public double MultGraphFull
        {
            get { return _multGraphFull; }
            set { SetProperty(ref _multGraphFull, value, MultGraphFullStr); }
        }

        /// <summary>
        /// Main font size
        /// </summary>
        public double FontSize
        {
            get { return _fontSize; }
            // Unlike the other font sizes, this setter assigns and notifies unconditionally, so
            // every RecalcFontSize call raises a FontSize change.
            private set { _fontSize = value; OnPropertyChanged(FontSizeStr); }
        }

        /// <summary>
        /// Main font size for left
        /// </summary>
        public double FontSizeLeft
        {
            get { return _fontSizeLeft; }
            private set { SetProperty(ref _fontSizeLeft, value, FontSizeLeftStr); }
        }
        /// <summary>
        /// Main font size for graph
        /// </summary>
        public double FontSizeGraph
        {
            get { return _fontSizeGraph; }
            private set { SetProperty(ref _fontSizeGraph, value, FontSizeGraphStr); }
        }

        /// <summary>
        /// Main font size for up
        /// </summary>
        public double FontSizeUp
        {
            get { return _fontSizeUp; }
            private set { SetProperty(ref _fontSizeUp, value, FontSizeUpStr); }
        }

        public static readonly DependencyProperty ViewWidthProperty =
            DependencyProperty.Register("ViewWidth", typeof(double), typeof(Gui), new PropertyMetadata(0.0, ViewWidthChanged));

        private static void ViewWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Gui)d).RecalcViewScale();
        }
        
        /// <summary />
        public double ViewWidth
        {
            get { return (double)GetValue(ViewWidthProperty); }
            set { SetValue(ViewWidthProperty, value); }
        }

        /// <summary />
        public ViewScale ViewScale
        {
            get { return _viewScale; }
            set
            {
                // Notifies only on an actual change, so resizes that stay within the same band
                // raise nothing.
                if (_viewScale == value)
                    return;
                _viewScale = value;
                OnPropertyChanged("ViewScale");
            }
        }
        #endregion

        /// <summary>
        /// ChangeView always sets AltView and CtrlView together, leaving at most one of them true.
        /// </summary>
        public static readonly DependencyProperty AltViewProperty =
            DependencyProperty.Register("AltView", typeof(bool), typeof(Gui), new PropertyMetadata(false));

        /// <summary />
        public bool AltView
        {
            get { return (bool)GetValue(AltViewProperty); }
            set { SetValue(AltViewProperty, value); }
        }

        public static readonly DependencyProperty AltViewVisibilityProperty =
            DependencyProperty.Register("AltViewVisibility", typeof(Visibility), typeof(Gui), new PropertyMetadata(Visibility.Visible));

        /// <summary />
        public Visibility AltViewVisibility
        {
            get { return (Visibility)GetValue(AltViewVisibilityProperty); }
            set { SetValue(AltViewVisibilityProperty, value); }
        }

        public static readonly DependencyProperty CtrlViewProperty =
            DependencyProperty.Register("CtrlView", typeof(bool), typeof(Gui), new PropertyMetadata(false));

        /// <summary />
        public bool CtrlView
        {
            get { return (bool)GetValue(CtrlViewProperty); }
            set { SetValue(CtrlViewProperty, value); }
        }

        public static readonly DependencyProperty CtrlViewVisibilityProperty =
            DependencyProperty.Register("CtrlViewVisibility", typeof(Visibility), typeof(Gui), new PropertyMetadata(Visibility.Visible));

        /// <summary />
        public Visibility CtrlViewVisibility
        {
            get { return (Visibility)GetValue(CtrlViewVisibilityProperty); }
            set { SetValue(CtrlViewVisibilityProperty, value); }
        }

        private void RecalcViewScale()
        {
            // Thresholds apply to the width divided by Mult. Example: a 1600-pixel window at Mult
            // 1 gives 1600, which is Large; at Mult 1.5 it gives about 1067, which is Medium; a
            // width of 0 gives Small.
            var value = ViewWidth / Mult;

            if (value < SmallSize)
                ViewScale = ViewScale.Small;

            else if (value < MediumSize)
                ViewScale = ViewScale.Medium;
            else
                ViewScale = ViewScale.Large;
        }

        private void RecalcFontSize()
        {
            // Each Full multiplier is the main multiplier times the area one, so area sizes scale
            // relative to the main size.
            MultLeftFull = _mult * _multLeft;
            MultUpFull = _mult * _multUp;
            MultContextFull = _mult * _multContext;
            MultGraphFull = _mult * _multGraph;

            // Font sizes are DefFontSize times the multiplier, clamped to [MinFontSize,
            // MaxFontSize]. For example, Mult 1.2 with MultLeft 1.5 gives 1.8 × 12 = 21.6; Mult
            // 0.4 gives 4.8, raised to 8; and 3 × 3 gives 108, cut to 40.
            FontSize = Math.Min(Math.Max(MinFontSize, _mult * DefFontSize), MaxFontSize);
            FontSizeLeft = Math.Min(Math.Max(MinFontSize, MultLeftFull * DefFontSize), MaxFontSize);
            FontSizeUp = Math.Min(Math.Max(MinFontSize, MultUpFull * DefFontSize), MaxFontSize);
            FontSizeGraph = Math.Min(Math.Max(MinFontSize, MultGraphFull * DefFontSize), MaxFontSize);
        }

        public void ShowView(SpecialViews view)
        {
            // A request equal to the last accepted one is dropped, so _cliked records only changes
            // of view.
            if (view == _lastView)
                return;

            // The stopwatch starts on the first request and is restarted when the window has
            // expired or when the pattern matches.
            if (!_stopwatch.IsRunning)
                _stopwatch.Start();

            if (_stopwatch.ElapsedMilliseconds < HoldCtrlTiming)
            {
                _cliked.Add(view);

                // Example: requests of CtrlView, None, CtrlView and None within one second leave
                // _cliked ending with the pattern, so CtrlView is switched on directly. This
                // return skips updating _lastView and the AsyncRuner.
                if (EndsWith(_cliked.ToArray(), _holdCtrlSequence))
                {
                    ChangeView(SpecialViews.CtrlView);
                    _stopwatch.Restart();
                    return;
                }
            }
            else
            {
                // A new timing window starts; earlier entries stay in _cliked until a ChangeView
                // call clears them.
                _stopwatch.Restart();
                _cliked.Add(view);
            }



            _lastView = view;

            // For None, null is passed to the AsyncRuner, and ChangeView treats null as only
            // clearing _cliked. If a special view is showing, it is turned off at once. Any other
            // view is passed to the AsyncRuner.
            if (view == SpecialViews.None)
            {
                _asyncRuner.AsyncExecute(null);
                if (AltView || CtrlView)
                    ChangeView(view);
            }
            else
                _asyncRuner.AsyncExecute(view);
        }

        private bool EndsWith(SpecialViews[] large, SpecialViews[] refer)
        {
            // Example: a large array of [None, CtrlView, None, CtrlView, None] against the
            // four-entry pattern gives an offset of 1, and entries 1 to 4 are compared in order
            // with the pattern.
            if (large.Length < refer.Length)
                return false;

            int l = large.Length - refer.Length;

            for (int i = 0; i < refer.Length;)
            {
                var a = large[l++];
                var b = refer[i++];

                if (a != b)
                    return false;
            }

            return true;

        }

        private void ChangeView(object value)
        {
            // Cleared before the null check, so every call, including one with null, restarts
            // pattern matching.
            _cliked.Clear();

            if (value == null)
                return;
            // The flag assignments run through GuiUtils.Invoke. AltView and CtrlView each turn the
            // other off, and None or any other value clears both.
            GuiUtils.Invoke(() =>
                                {
                                    switch ((SpecialViews)value)
                                    {
                                        case SpecialViews.AltView:
                                            AltView = true;
                                            CtrlView = false;
                                            break;
                                        case SpecialViews.CtrlView:
                                            AltView = false;
                                            CtrlView = true;
                                            break;
                                        default:
                                            AltView = false;
                                            CtrlView = false;
                                            break;
                                    }
                                });
        }

        public bool ProcessMouseWheel(MouseWheelEventArgs e)
        {
            // Wheel events from a ChromatogramPlot return true without changing the scale.
            if (e.OriginalSource is ChromatogramPlot)
                return true;

            // Only the left Ctrl key is checked. Each wheel event moves the value by 0.1 in the
            // direction of e.Delta, whatever its size. The base value is
            // UserControlClasses.Gui.Mult, and the clamped result is assigned to this instance's
            // Mult. For example, 1.0 stepped down gives 0.9, and 0.4 stepped down stays 0.4.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                double newVal = UserControlClasses.Gui.Mult + (e.Delta > 0 ? 0.1 : -0.1);
                if (newVal < MinMult)
                    newVal = MinMult;
                else if (newVal > MaxMult)
                    newVal = MaxMult;

                Mult = newVal;
                return true;
            }

            // False means the wheel was not used for scaling.
            return false;

        }
    }
}
