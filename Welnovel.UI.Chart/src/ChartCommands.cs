/*
 * Publishes one shared set of routed UI commands for moving, zooming and scaling a chart and for
 * editing peaks. Each command sits in a static Lazy field and is built the first time its property
 * is read, so its display text is taken from the resources at that moment rather than when the
 * class loads. Each command has a display text, a name and this class as owner, and most
 * navigation commands also carry a default key gesture. AsArray reads the properties, so it forces
 * creation of every command it lists.
 */
using System;
using System.Windows.Input;
using Welnovel.UI.Chart.Properties;

namespace Welnovel.UI.Chart
{
    /// <summary>
    /// Every property returns the same instance on each read, so handlers and bindings attached to
    /// a command such as ViewAll anywhere in the program all match one command object.
    /// </summary>
    public static class ChartCommands
    {
        /// <summary>
        /// The default Lazy mode is thread safe: if two threads read ViewAllX at once, only one
        /// command is created and both threads get it. ViewAllX, ViewAllY, ShowMarker, SplitPeak
        /// and FlattenMergedPeaks get no key gesture here.
        /// </summary>
        private static readonly Lazy<RoutedUICommand> LazyViewAllX = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ViewAllX,
                "ViewAllX",
                typeof(ChartCommands)));

        private static readonly Lazy<RoutedUICommand> LazyViewAllY = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ViewAllY,
                "ViewAllY",
                typeof(ChartCommands)));

        /// <summary>
        /// Enter alone is ViewAll. The same key with Ctrl gives ViewAllStacked and with Shift gives
        /// Normalize, so these three commands differ only in the modifier. The third KeyGesture
        /// argument is the text shown as the shortcut, for example in a menu item.
        /// </summary>
        private static readonly Lazy<RoutedUICommand> LazyViewAll = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ViewAll,
                "ViewAll",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Return, ModifierKeys.None, "Enter") }));

        private static readonly Lazy<RoutedUICommand> LazyViewAllStacked = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ViewAllStacked,
                "ViewAllStacked",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Return, ModifierKeys.Control, "Ctrl+Enter") }));

        /// <summary>
        /// Bare arrow keys zoom: Right and Left zoom in and out on X, and Up and Down do the same
        /// on Y. With Shift the same keys move the view instead (MoveLeft to MoveDown below), so
        /// each gesture relies on its modifier to stay distinct.
        /// </summary>
        private static readonly Lazy<RoutedUICommand> LazyZoomInX = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ZoomInX,
                "ZoomInX",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Right, ModifierKeys.None, "Right") }));

        private static readonly Lazy<RoutedUICommand> LazyZoomOutX = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ZoomOutX,
                "ZoomOutX",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Left, ModifierKeys.None, "Left") }));

        private static readonly Lazy<RoutedUICommand> LazyZoomInY = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ZoomInY,
                "ZoomInY",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Up, ModifierKeys.None, "Up") }));

        private static readonly Lazy<RoutedUICommand> LazyZoomOutY = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ZoomOutY,
                "ZoomOutY",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Down, ModifierKeys.None, "Down") }));

        /// <summary>
        /// Space alone is ZoomEqY and Ctrl+Space is ViewEqY. No key and modifier pair is used twice
        /// in this class, so a new gesture must avoid the pairs already taken here.
        /// </summary>
        private static readonly Lazy<RoutedUICommand> LazyZoomEqY = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ZoomEqY,
                "ZoomEqY",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Space, ModifierKeys.None, "Space") }));
        
        private static readonly Lazy<RoutedUICommand> LazyViewEqY = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ViewEqY,
                "ViewEqY",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Space, ModifierKeys.Control, "Ctrl+Space") }));

        /// <summary>
        /// These four commands reuse the arrow keys of the zoom commands, and Shift is the only
        /// thing that tells them apart.
        /// </summary>
        private static readonly Lazy<RoutedUICommand> LazyMoveLeft = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_MoveLeft,
                "MoveLeft",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Left, ModifierKeys.Shift, "Shift+Left") }));

        private static readonly Lazy<RoutedUICommand> LazyMoveRight = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_MoveRight,
                "MoveRight",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Right, ModifierKeys.Shift, "Shift+Right") }));

        private static readonly Lazy<RoutedUICommand> LazyMoveUp = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_MoveUp,
                "MoveUp",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Up, ModifierKeys.Shift, "Shift+Up") }));

        private static readonly Lazy<RoutedUICommand> LazyMoveDown = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_MoveDown,
                "MoveDown",
                typeof(ChartCommands),
                new InputGestureCollection { new KeyGesture(Key.Down, ModifierKeys.Shift, "Shift+Down") }));

        private static readonly Lazy<RoutedUICommand> LazyShowMarker = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_ShowMarker,
                "ShowMarker", 
                typeof(ChartCommands)));

        private static readonly Lazy<RoutedUICommand> LazySplitPeak = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_SplitPeak,
                "SplitPeak", 
                typeof(ChartCommands)));

        private static readonly Lazy<RoutedUICommand> LazyFlattenMergedPeaks = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_FlattenMergedPeaks,
                "FlattenMergedPeaks",
                typeof(ChartCommands)));

        private static readonly Lazy<RoutedUICommand> LazyNormalize = new Lazy<RoutedUICommand>(() =>
            new RoutedUICommand(
                Resources.Cmd_Normalize,
                "Normalize",
                typeof(ChartCommands), new InputGestureCollection { new KeyGesture(Key.Return, ModifierKeys.Shift, "Shift+Enter") }));

        /// <summary>
        /// The properties are the only way to reach the commands. The first read of a property runs
        /// its factory above, and later reads return the cached instance.
        /// </summary>
        public static RoutedUICommand ViewAllX { get { return LazyViewAllX.Value; } }
        public static RoutedUICommand ViewAllY { get { return LazyViewAllY.Value; } }
        public static RoutedUICommand ViewAll { get { return LazyViewAll.Value; } }
        public static RoutedUICommand ViewAllStacked { get { return LazyViewAllStacked.Value; } }
        public static RoutedUICommand ZoomInX { get { return LazyZoomInX.Value; } }
        public static RoutedUICommand ZoomOutX { get { return LazyZoomOutX.Value; } }
        public static RoutedUICommand ZoomInY { get { return LazyZoomInY.Value; } }
        public static RoutedUICommand ZoomOutY { get { return LazyZoomOutY.Value; } }
        public static RoutedUICommand ZoomEqY { get { return LazyZoomEqY.Value; } }
        public static RoutedUICommand ViewEqY { get { return LazyViewEqY.Value; } }
        public static RoutedUICommand MoveLeft { get { return LazyMoveLeft.Value; } }
        public static RoutedUICommand MoveRight { get { return LazyMoveRight.Value; } }
        public static RoutedUICommand MoveUp { get { return LazyMoveUp.Value; } }
        public static RoutedUICommand MoveDown { get { return LazyMoveDown.Value; } }
        public static RoutedUICommand ShowMarker { get { return LazyShowMarker.Value; } }
        public static RoutedUICommand SplitPeak { get { return LazySplitPeak.Value; } }
        public static RoutedUICommand FlattenMergedPeaks { get { return LazyFlattenMergedPeaks.Value; } }
        public static RoutedUICommand Normalize { get { return LazyNormalize.Value; } }

        /// <summary>
        /// Returns a new array on each call. It holds fifteen of the commands in property order and
        /// leaves out ZoomEqY, ViewEqY and FlattenMergedPeaks. Because the array is new each time,
        /// a caller may reorder or change it without affecting the commands themselves.
        /// </summary>
        public static RoutedUICommand[] AsArray()
        {
            return new[] 
            { 
                ViewAllX,
                ViewAllY,
                ViewAll,
                ViewAllStacked,
                ZoomInX,
                ZoomOutX,
                ZoomInY,
                ZoomOutY,
                MoveLeft,
                MoveRight,
                MoveUp,
                MoveDown,
                ShowMarker,
                SplitPeak,
                Normalize
            };
        }
    }
}
