/*
 * Shows a WPF message box in place of the standard one. The static Show overloads build a
 * MessageBoxEx, fill in the text, caption, icon brush and button titles, and show it modally
 * through GuiUtils.ShowDialog. They then map the bool? dialog result back to a MessageBoxResult.
 * With a positive timeout, Loaded starts a background worker that passes TickTime to
 * GuiUtils.Invoke every 100 ms; TickTime shows the remaining seconds and picks the default result
 * at expiry. The shared _isOpened and _isWorking flags stop that countdown once the window closes
 * or the mouse moves.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Windows
{
    public partial class MessageBoxEx
    {
        #region Private Members

        /// <summary>
        /// Both flags are read by the worker loop and by TickTime, so clearing either one ends the
        /// countdown; Closing clears both, while mouse movement and expiry clear only _isWorking.
        /// </summary>
        bool _isOpened = true;
        bool _isWorking = true;

        /// <summary>
        /// Resolved once for all instances; the "as Brush" cast leaves a field null if the found
        /// resource is not a Brush.
        /// </summary>
        static readonly Brush ErrorIcon;
        static readonly Brush WarningIcon;
        static readonly Brush InformationIcon;
        static readonly Brush QuestionIcon;

        #endregion

        #region Constructor
        static MessageBoxEx()
        {
            ErrorIcon = GuiUtils.TryFindResource("MBErrorIcon") as Brush;
            WarningIcon = GuiUtils.TryFindResource("MBWarningIcon") as Brush;
            InformationIcon = GuiUtils.TryFindResource("MBInformationIcon") as Brush;
            QuestionIcon = GuiUtils.TryFindResource("MBQuestionIcon") as Brush;
        }

        public MessageBoxEx()
        {
            InitializeComponent();
            Loaded += MessageBoxExLoaded;
            // Clearing the flags here lets the worker loop exit and makes any TickTime call still
            // queued do nothing once the window is closing.
            Closing += (sender, args) =>
                {
                    _isOpened = false;
                    _isWorking = false;
                };
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Any mouse movement over the window cancels the countdown and removes the "(n)" label
        /// from both buttons.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            _isWorking = false;
            btnGroup.OkSubText = null;
            btnGroup.CancelSubText = null;
        }

        /// <summary>
        /// Escape is handled before the base class and closes the window without assigning
        /// DialogResult.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        public MessageBoxResult DefaultResult { get; private set; }

        public int TimeOut { get; private set; }

        /// <summary>
        /// The time argument is the remaining time in seconds, and the label shows it rounded away
        /// from zero: with a 5 s timeout and 3460 ms elapsed, 1.54 becomes "(2)". OK and Yes
        /// defaults label the Ok button, and every other default labels the Cancel button.
        /// </summary>
        void TickTime(double time)
        {
            if (!_isOpened || !_isWorking) return;
            var t = (int) Math.Round(time, MidpointRounding.AwayFromZero);
            switch (DefaultResult)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    btnGroup.OkSubText = string.Format("({0})", t); break;
                default:
                    btnGroup.CancelSubText = string.Format("({0})", t); break;
            }
            // _isWorking is cleared before the result is set, so later queued ticks return at
            // once. Assigning DialogResult closes the dialog; with a None default the window is
            // closed with no result assigned.
            if (time < 0.2)
            {
                _isWorking = false;
                switch (DefaultResult)
                {
                    case MessageBoxResult.OK:
                    case MessageBoxResult.Yes:
                        DialogResult = true; break;
                    case MessageBoxResult.Cancel:
                    case MessageBoxResult.No:
                        DialogResult = false; break;
                    default:
                        Close(); break;
                }
            }
        }

        /// <summary>
        /// Only the Ok button gives true, and any other button gives false; assigning DialogResult
        /// closes the modal window.
        /// </summary>
        void BtnGroupClick(Buttons button)
        {
            DialogResult = button == Buttons.Ok;
        }

        /// <summary>
        /// A TimeOut of zero or less starts no worker. The stopwatch starts inside DoWork, so the
        /// countdown is measured from when the worker actually runs, and the remaining time is
        /// (TimeOut*1000 - elapsed ms) / 1000.
        /// </summary>
        void MessageBoxExLoaded(object sender, RoutedEventArgs e)
        {
            if (TimeOut > 0)
            {
                var sw = new Stopwatch();
                var bg = new BackgroundWorker();
                bg.DoWork += (o, args) =>
                    {
                        int end = TimeOut*1000;
                        sw.Start();
                        while (_isOpened && _isWorking)
                        {
                            GuiUtils.Invoke(() => TickTime((end - sw.ElapsedMilliseconds)/1000.0));
                            Thread.Sleep(100);
                        }
                    };
                // The worker disposes itself once the loop has exited.
                bg.RunWorkerCompleted += (o, args) => bg.Dispose();
                bg.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The text-only overloads default to OK, so Show("x", 10) accepts on its own after 10 s.
        /// Overloads without a defaultResult that take a button use None, which counts down on the
        /// Cancel button and then just closes.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, int timeOut = 0)
        {
            return Show(messageBoxText, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK, timeOut);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, int timeOut = 0)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK, timeOut);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, int timeOut = 0)
        {
            return Show(messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None, timeOut);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxResult defaultResult, int timeOut = 0)
        {
            return Show(messageBoxText, caption, button, MessageBoxImage.None, defaultResult, timeOut);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, int timeOut = 0)
        {
            return Show(messageBoxText, caption, button, icon, MessageBoxResult.None, timeOut);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon,
                                            MessageBoxResult defaultResult, int timeOut = 0)
        {
            var window = new MessageBoxEx
                {
                    ShowInTaskbar = false,
                    DefaultResult = defaultResult,
                    TimeOut = timeOut
                };
            // This is added after the constructor's handler, so both handlers run on the first
            // Loaded.
            window.Loaded += ResultLoaded;
            window.txtBox.Text = messageBoxText;
            window.Title = caption ?? string.Empty;
            Rectangle rect = window.rect;
            // None collapses the icon so it adds nothing to the size computed in ResultLoaded.
            // Error, Warning, Information and Stop share values with Hand, Exclamation and
            // Asterisk in the WPF enum, so they reach these cases too.
            switch(icon)
            {
                case MessageBoxImage.None:
                    rect.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxImage.Exclamation:
                    rect.Fill = WarningIcon;
                    break;
                case MessageBoxImage.Asterisk:
                    rect.Fill = InformationIcon;
                    break;
                case MessageBoxImage.Question:
                    rect.Fill = QuestionIcon;
                    break;
                case MessageBoxImage.Hand:
                    rect.Fill = ErrorIcon;
                    break;
            }
            ButtonGroup btnGroup = window.btnGroup;
            // YesNoCancel matches no case and leaves the button group unchanged.
            switch (button)
            {
                case MessageBoxButton.OK:
                    btnGroup.HaveCancelButton = false;
                    btnGroup.OkTitle = Properties.Resources.MessageBoxEx_Ok;
                    break;
                case MessageBoxButton.OKCancel:
                    btnGroup.OkTitle = Properties.Resources.MessageBoxEx_Ok;
                    btnGroup.CancelTitle = Properties.Resources.ButtonGroup_Отмена;
                    break;
                case MessageBoxButton.YesNo:
                    btnGroup.OkTitle = Properties.Resources.MessageBoxEx_Show_Да;
                    btnGroup.CancelTitle = Properties.Resources.MessageBoxEx_Show_Нет;
                    break;
            }
            bool? result = GuiUtils.ShowDialog(window, true);
            // A null result maps to None. Otherwise true maps to OK or Yes and false to Cancel or
            // No, and YesNoCancel always yields None.
            if (result == null) return MessageBoxResult.None;
            bool accepted = result.Value;
            switch (button)
            {
                case MessageBoxButton.OK:
                case MessageBoxButton.OKCancel:
                    return accepted ? MessageBoxResult.OK : MessageBoxResult.Cancel;
                case MessageBoxButton.YesNo:
                    return accepted ? MessageBoxResult.Yes : MessageBoxResult.No;
                default:
                    return MessageBoxResult.None;
            }
        }

        /// <summary>
        /// Runs after layout so that ActualWidth and ActualHeight are measured, and unsubscribes
        /// itself so it runs only once per window.
        /// </summary>
        static void ResultLoaded(object sender, RoutedEventArgs e)
        {
            var window = (MessageBoxEx)sender;
            window.Loaded -= ResultLoaded;
            TextBlock txtBlock = window.txtBlock;
            Rectangle rct = window.rect;
            switch (window.DefaultResult)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    window.btnGroup.FocusOkButton();
                    break;
                case MessageBoxResult.Cancel:
                case MessageBoxResult.No:
                    window.btnGroup.FocusCancelButton();
                    break;
            }
            // For example, a 300 px text, a 32 px icon and 50 px of margin give 382, unless the
            // button group needs more. For the height, a 48 px text, a 40 px button row and 65
            // give 153.
            window.Width = Math.Max(
                txtBlock.ActualWidth + rct.ActualWidth + 50,
                window.btnGroup.MinumWidth);
            window.Height = Math.Max(rct.ActualHeight, txtBlock.ActualHeight) + window.rowWithButtons.ActualHeight + 65;
            GuiUtils.CenterWindow(window);
            GuiUtils.ActivateWindow(window);
        }

        /// <summary>
        /// Sends GuiUtils message boxes through Show, and the overload used is the one that matches
        /// the delegate type of OverrideMessageBox.
        /// </summary>
        public static void OverrideGuiMessageBox()
        {
            GuiUtils.OverrideMessageBox = Show;
        }

        #endregion
    }

    /// <summary>
    /// Returns every value unchanged, and a single shared instance is created on first access to
    /// Instance.
    /// </summary>
    public class HeighConverter : ValueConverter
    {
         private static HeighConverter _instance;

         public static HeighConverter Instance
         {
             get { return _instance ?? (_instance = new HeighConverter()); }
         }

         public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         {
             return value;
         }
    }
}
