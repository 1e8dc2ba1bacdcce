/*
 * Handles the main window's keyboard and closing events for the tuner. Holding three letter keys
 * together toggles a feature flag, changes the connected device's serial ID, or starts a log
 * viewer found beside the executable. Closing goes ahead only when the current tune can be
 * discarded, and then the global device is cleared. The numeric keypad's decimal key types the
 * current culture's decimal separator instead. The constructor builds the UI and sets a new view
 * model as the data context.
 */
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Key = System.Windows.Input.Key;

namespace Welnovel.Msd.Tuner
{
    public partial class MainWindow
    {
        #region events

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Each chord ends the handler with return, so only the first matching chord in this
            // order acts on a key press.
            if (Keyboard.IsKeyDown(Key.E) && Keyboard.IsKeyDown(Key.X) && Keyboard.IsKeyDown(Key.P))
            {
                Globals.Features = Globals.Features.Invert(Features.Expert);
                return;
            }

            if (Keyboard.IsKeyDown(Key.C) && Keyboard.IsKeyDown(Key.F) && Keyboard.IsKeyDown(Key.G))
            {
                Globals.Features = Globals.Features.Invert(Features.Config);
                return;
            }

            if (Keyboard.IsKeyDown(Key.S) && Keyboard.IsKeyDown(Key.E) && Keyboard.IsKeyDown(Key.R))
            {
                var msd = Globals.Msd;
                if (msd is null)
                    return;

                var serialId = msd.Connection.Identify?.SerialId;
                var newSerial = serialId;
                // The dialog starts with the current serial ID filled in; a false result or an
                // unchanged value leaves the device untouched.
                if (!InputBox.QueryText(Properties.Resources.Cmd_Change, Properties.Resources.Msg_EnterSerialId, ref newSerial))
                    return;

                if (newSerial == serialId)
                    return;

                if (!msd.Connection.ChangeSerialId(serialId, newSerial))
                    return;

                // After a successful change the device is reconnected, and the result may be null,
                // so saving the configuration is skipped in that case.
                Globals.Msd = msd = msd.Reconnect(null);
                msd?.Connection.SaveConfiguration();

                return;
            }

            if (Keyboard.IsKeyDown(Key.L) && Keyboard.IsKeyDown(Key.O) && Keyboard.IsKeyDown(Key.G))
            {
                // GetDirectoryName can return null; falling back to an empty string makes Combine
                // yield the bare file name.
                var file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty,
                    "Welnovel.LogViewer.exe");
                if (File.Exists(file))
                    Process.Start(file, "\"/Sources=MSD|MSD AutoTune|MSD Tuner\" /Last");
                return;
            }
        }

        void OnClosing(object sender, CancelEventArgs e)
        {
            if (Globals.CanDiscardTune())
            {
                Globals.Msd = null;
                return;
            }
            // Cancelling keeps the window open.
            e.Cancel = true;
        }

        void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Fix @Windows 8.x CurrentUICulture
            if (e.Key == Key.Decimal)
            {
                // The key is marked handled before the separator check, so its default input is
                // suppressed even when the separator is empty.
                e.Handled = true;

                // For example, under a culture whose separator is a comma, the keypad decimal key
                // types "," rather than ".".
                var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                if (separator.Length > 0)
                {
                    var focused = Keyboard.FocusedElement;
                    var inputManager = InputManager.Current;

                    var args = new TextCompositionEventArgs(
                        inputManager.PrimaryKeyboardDevice,
                        new TextComposition(inputManager, focused, separator))
                    {
                        RoutedEvent = TextCompositionManager.TextInputEvent
                    };

                    // Raising TextInput on the focused element lets a text box insert the
                    // separator as if it had been typed.
                    focused.RaiseEvent(args);
                }
            }
        }

        #endregion

        #region .ctors

        public MainWindow()
        {
            InitializeComponent();

            // DataContext
            DataContext = new MainWindowViewModel();
        }

        #endregion
    }
}
