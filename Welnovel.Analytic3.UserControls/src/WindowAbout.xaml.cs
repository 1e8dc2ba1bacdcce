/*
 * Runs the modal about window, which shows the product caption, license state and optional extra
 * details, and takes a license key that is typed, pasted or dropped as files. AboutDialog drives
 * it: it checks the license, builds the details grid, switches the unregistered view on or off,
 * picks an owner and blocks in ShowDialog. For an unlicensed product, a named mutex allows one
 * window per product and is held until the dialog closes. Typed keys pass through a preview
 * handler that keeps the text in dash-separated pairs, and a registration event switches the
 * window to its registered look.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Welnovel.Analytic3.UserControls;
using Welnovel.AboutDialogM.Properties;
using Welnovel.Cryptography;
using Application = System.Windows.Application;
using Brush = System.Windows.Media.Brush;

namespace Welnovel.Analytic3.UserControls
{
    /// <summary>
    /// Логика взаимодействия для WindowAbout.xaml
    /// </summary>
    public partial class WindowAbout : INotifyPropertyChanged
    {
        /// <summary>
        /// Named mutex that is held only while an unlicensed about window is open. It is null
        /// otherwise and is closed after ShowDialog returns.
        /// </summary>
        Mutex _mutex;

        private static void Log(string text)
        {
            Welnovel.Analytic3.UserControls.AboutDialog.Log(text);
        }

        /// <summary>
        /// Shared brushes for the key box: Red marks a rejected paste, and Normal restores the text
        /// once the user types again.
        /// </summary>
        public static readonly Brush Red = new SolidColorBrush(Colors.Red);
        public static readonly Brush Normal = new SolidColorBrush(Colors.Black);

        #region Product

        private string _product;

        public string Product
        {
            get { return _product; }
            // Setting Product also raises a change for FullTextProduct, which is built from it.
            internal set
            {
                _product = value;
                OnPropertyChanged("Product");
                OnPropertyChanged("FullTextProduct");
            }
        }

        #endregion

        #region Version

        private string _version;

        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                OnPropertyChanged("Version");
                OnPropertyChanged("FullTextProduct");
            }
        }
        #endregion

        #region Projects (IEnumarable) projects end products
        private IEnumerable<Product> _projects;

        public IEnumerable<Product> Projects
        {
            get { return _projects; }
            set
            {
                _projects = value;
                OnPropertyChanged("Projects");
            }
        }
        #endregion
        /// <summary>
        /// Caption built from the product name through a localized format string, or null while no
        /// product is set.
        /// </summary>
        public string FullTextProduct
        {
            get
            {
                var val = Product;
                if (!string.IsNullOrEmpty(val))
                {
                    return string.Format(AboutDialogM.Properties.Resources.WindowAbout_FullTextProduct_Приложение___0_, val);
                }
                return null;
            }
        }

        /// <summary>
        /// Родительский хэндл, подставляемый в виде Owner, если у приложения нет главного окна
        /// </summary>
        public IntPtr ExternalHandle { get; set; }

        public WindowAbout()
        {
            Log("...WindowAbout");
            InitializeComponent();
            // The logo resource gets its brushes only here, after InitializeComponent has created
            // the resources. CallPropertyChanged then makes bindings pick up the filled brush.
            var logoFiller = TryFindResource("LogoFiller") as LogoFiller;
            if (logoFiller != null)
            {
                logoFiller.LogoNative = TryFindResource("LogoNative") as Brush;
                logoFiller.LogoForeign = TryFindResource("LogoForeign") as Brush;
                logoFiller.CallPropertyChanged();
            }
            // The run-time code depends on Product, which AboutDialog sets before ShowDialog, so
            // it is filled on Loaded rather than in the constructor.
            Loaded += WindowLoaded;
            Log("WindowAbout");
        }

        #region События

        void WindowLoaded(object sender, RoutedEventArgs e)
        {
            Log("<WindowLoaded>");
            // Unsubscribes at once so the code is generated only on the first load.
            Loaded -= WindowLoaded;
            var product = Product;
            if (string.IsNullOrEmpty(product))
            {
                return;
            }
            Log("...WindowLoaded");
            txtRunTimeCode.Text = Welnovel.Cryptography.LicenseManager.GetRunTimeKey(product);
            Log("WindowLoaded");
        }
        #endregion

        void HideLogoIfNeeded()
        {
            try
            {
                CopyRightWelnovel.Visibility = Welnovel.Analytic3.UserControls.AboutDialog.HideWordWelnovel ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
            }
        }
        #region IsLicenseValid

        #region Проверка лицензии
        /// <summary>
        /// A null product counts as licensed, so the dialog then shows no unregistered state.
        /// Otherwise the product's own license is tried first, then each supported project,
        /// stopping at the first one that verifies.
        /// </summary>
        bool IsLicenseValid(string productText = null, IEnumerable<string> supportProjects = null)
        {
            try
            {
                Log("...IsLicenseValid");
                if (productText == null)
                {
                    return true;
                }

                if (Welnovel.Cryptography.LicenseManager.Verify(productText))
                {
                    return true;
                }
                if (supportProjects == null)
                {
                    return false;
                }

                return supportProjects.Any(supportProject => Welnovel.Cryptography.LicenseManager.Verify(supportProject));
            }
            finally
            {
                // Logged in finally so the exit entry is written even when verification throws.
                Log("IsLicenseValid");
            }
        }
        #endregion

        #endregion

        #region RenderItem
        /// <summary>
        /// Always adds two columns and one starting row, even for null info. Each item then adds a
        /// row of its own, so the grid ends with one more row than there are items. Info without
        /// advanced data returns right after the starting row.
        /// </summary>
        void RenderAdvancedInfo(AdvancedAboutInfo info)
        {
            Log("...RenderAdvancedInfo");
            var grid = grdAdvanceInfo;
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            var row = 0;
            grid.RowDefinitions.Add(new RowDefinition());
            if (info != null)
            {
                if (!info.HaveAdvancedInfo)
                {
                    return;
                }
                foreach (var advancedItem in info.AdvancedItems)
                {
                    RenderItem(grid, advancedItem.Name, advancedItem.Value, row++);
                }
            }
            Log("RenderAdvancedInfo");
        }

        /// <summary>
        /// Puts the name in column 0, with a right margin separating it from the value in column 1,
        /// and both go in the given row.
        /// </summary>
        void RenderItem(Grid grid, string name, string value, int row)
        {
            Log("...RenderItem");
            grid.RowDefinitions.Add(new RowDefinition());
            var tb = new TextBlock { Text = name, Margin = new Thickness(5.0, 0.0, 20.0, 0.0) };
            Grid.SetRow(tb, row);
            grid.Children.Add(tb);
            tb = new TextBlock { Text = value };
            Grid.SetRow(tb, row);
            Grid.SetColumn(tb, 1);
            grid.Children.Add(tb);
            Log("RenderItem");
        }
        #endregion

        internal void AboutDialog(string productText = null, IEnumerable<string> supportProjects = null, AdvancedAboutInfo advancedAboutInfo = null)
        {
            try
            {
                Log("AboutDialog");
                HideLogoIfNeeded();
                Welnovel.Analytic3.UserControls.AboutDialog.DaysLeft = -1;

                var isLicenseValid = IsLicenseValid(productText, supportProjects);

                // Extra details are shown only for a licensed product, while an unlicensed one
                // still gets the empty grid shape.
                RenderAdvancedInfo(isLicenseValid? advancedAboutInfo: null);

                if (!isLicenseValid)
                {
                    Log("...AboutDialog !isLicenseValid");
                    try
                    {
                        FillColor(isLicenseValid);
                        bool firstTime;
                        // The mutex is named after the product. If it already existed, another
                        // unlicensed about window for the same product is open, and this call
                        // returns without showing anything. Any failure while creating the mutex
                        // also returns silently.
                        _mutex = new Mutex(true, productText + ".AboutMutex", out firstTime);
                        if (!firstTime)
                        {
                            _mutex.Close();
                            _mutex = null;
                            return;
                        }
                    }
                    catch (Exception )
                    {
                        return;
                    }
                    finally 
                    {
                        Log("AboutDialog !isLicenseValid");
                    }
                }
                else
                {
                Log("...AboutDialog isLicenseValid");
                    // A licensed product hides the license entry row, and GetFullVersion can open
                    // it again.
                    rowLicense.Height = new GridLength(0);
                    // A product license with a positive day count is time-limited, so the
                    // full-version button is shown for it.
                    if (!string.IsNullOrEmpty(productText) && Welnovel.Cryptography.LicenseManager.Licenses.FirstOrDefault(a => a.Product == productText) is Welnovel.Cryptography.License license && license.Days > 0)
                    {
                        btnGetFullVersion.Visibility = Visibility.Visible;
                    }
                    Log("AboutDialog isLicenseValid");
                }
                
                // Only the unlicensed window appears in the taskbar.
                ShowInTaskbar = !isLicenseValid;
                txtUnregistered.Visibility = isLicenseValid
                                                 ? Visibility.Collapsed
                                                 : Visibility.Visible;


                // The license manager control receives the same product, projects and check result
                // that were used above.
                UClicenseManager.Select(productText, supportProjects, isLicenseValid);

                try
                {
                    // The owner is the application's main window when there is one. Otherwise the
                    // native owner is set from ExternalHandle, so a host without a WPF main window
                    // can still own the dialog. Any failure leaves the window without an owner.
                    Owner = Application.Current == null ? null : Application.Current.MainWindow;
                    if (Owner == null)
                    {
                        new WindowInteropHelper(this).Owner = ExternalHandle;
                    }
                }
                catch (Exception)
                {
                    Owner = null;
                }
                // Blocks until the window closes. The mutex is released only after this returns,
                // so it covers the whole time the window is open.
                ShowDialog();
                if (_mutex == null)
                {
                    return;
                }
                _mutex.Close();
                _mutex = null;
            }
            finally
            {
                Log("AboutDialog");
            }
        }

        private Brush GetBrush(string key)
        {
            return (Application.Current == null ? TryFindResource(key) : Application.Current.TryFindResource(key)) as Brush;
        }

        void FillColor(bool isLicenseValid)
        {
            // The header background gets one of two fixed opaque colors, one for licensed and one
            // for unlicensed.
            RegBG.Background = (isLicenseValid
                ? new SolidColorBrush(Color.FromArgb(255, 43, 126, 18))
                : new SolidColorBrush(Color.FromArgb(255, 126, 16, 18)));
        }

        void ButtonCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            // Only file drops are handled, and any other data gives null here and is ignored.
            var data = e.Data.GetData("FileDrop") as string[];
            if(data == null)
            {
                return;
            }
            
            // Dropped files are copied into a fresh, randomly named temp folder so the license
            // manager loads exactly these files from one directory. Two dropped files with the
            // same name make File.Copy throw. The finally block deletes the folder and its copies
            // even when a copy or the load throws.
            var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Directory.CreateDirectory(tempDir);
                foreach (var file in data)
                {
                    File.Copy(file, Path.Combine(tempDir, Path.GetFileName(file) ?? ""));
                }
                Welnovel.Cryptography.LicenseManager.Load(tempDir);
            }
            finally 
            {
                Directory.Delete(tempDir, true);
            }
        }

        #region Notification
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IsRegistered

        public bool IsRegistered { get; private set; }

        /// <summary>
        /// Switches the window to its registered look and sets the shared registered flag. For a
        /// run-time registration, setting DialogResult also closes the modal window with a true
        /// result.
        /// </summary>
        private void OnRegistered(object sender, EventArgs e)
        {
            btnGetFullVersion.Visibility = Visibility.Collapsed;
            txtUnregistered.Visibility = Visibility.Collapsed;
            txtRegistered.Visibility = Visibility.Visible;
            txtSignature.Foreground = new SolidColorBrush(Colors.LimeGreen);
            txtSignature.IsReadOnly = true;
            UClicenseManager.Visibility = Visibility.Collapsed;
            FillColor(true);
            IsRegistered = true;
            var eventArgs = e as RegisteredEventArgs;
            Welnovel.Analytic3.UserControls.AboutDialog.IsRegistered = true;
            if (eventArgs != null && eventArgs.IsRunTime)
            {
                DialogResult = true;
            }
        }
        #endregion

        /// <summary>
        /// Reformats key text as pairs of characters joined by dashes while keeping the caret on
        /// the same character. The caret is first mapped into the dash-free text, the edit is
        /// applied there, and then the dashes are added back. Example: with text "AB-CD", caret 5
        /// and input "E", the text becomes "AB-CDE" with caret 6. One dash lies before the caret,
        /// so it becomes 5, and the text without dashes is "ABCDE". Regrouping gives "AB-CD-E", and
        /// the two dashes inserted before the caret move it to 7.
        /// </summary>
        void ValidateTextBox(TextBox tb, string input, Key key = Key.None)
        {
            var caret = tb.CaretIndex;
            var text = tb.Text;
            // While either Shift key is held, the keystroke changes nothing.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                return;
            }


            var start = tb.SelectionStart;
            var length = tb.SelectionLength;

            switch (key)
            {
                // Home and End only move the caret and leave the text alone.
                case Key.End:
                    tb.CaretIndex = tb.Text.Length;
                    return;
                case Key.Home:
                    tb.CaretIndex = 0;
                    return;
                case Key.Left:
                    // Left and Right drop the selection, so the replacement step below is skipped
                    // for them.
                    tb.SelectionLength = 0;
                    length = 0;
                    break;
                case Key.Right:
                    length = 0;
                    tb.SelectionLength = 0;
                    break;
            }

            // Добавление
            if (length > 0)
            {
                // A selection is replaced by the input, and the caret moves to the selection's
                // start.
                text = text.Substring(0, start) + input + text.Substring(start + length);
                caret = start;
            }
            else if (input.Length > 0)
            {
                // With no selection, non-empty input is appended to the end of the text and the
                // caret moves on by one.
                text += input;
                caret++;
            }
            var oldCaret = caret;
            // Moves the caret back by one for each dash before it, so it points at the same
            // character once the dashes are removed.
            for (var i = 0; i < text.Length; i++)
            {
                if (i >= oldCaret)
                {
                    break;
                }
                if (text[i] == '-')
                {
                    caret--;
                }
            }

            text = CommonAbout.ReplaceEx(text, '-'.ToString(CultureInfo.InvariantCulture), string.Empty);

            switch (key)
            {
                case Key.Back:
                    // Backspace removes the character before the caret, unless the caret is at the
                    // start or a selection was active.
                    if (caret != 0 && length == 0)
                    {
                        if (caret == text.Length)
                        {
                            text = text.Substring(0, caret - 1);
                        }
                        else
                        {
                            text = text.Substring(0, caret - 1) + text.Substring(caret, text.Length - caret);
                        }
                        caret--;
                    }
                    break;
                case Key.Delete:
                    // Delete removes the character at the caret, unless the caret is at the end.
                    if (caret != text.Length)
                    {
                        if (caret == text.Length - 1)
                        {
                            text = text.Substring(0, caret);
                        }
                        else
                        {
                            text = text.Substring(0, caret) + text.Substring(caret + 1, text.Length - caret - 1);
                        }

                    }
                    break;
                case Key.Left:
                    // Arrow keys move the caret by one in the displayed text and return before
                    // reformatting, so the text stays as it was.
                    if (tb.CaretIndex > 0)
                    {
                        tb.CaretIndex--;
                    }
                    return;
                case Key.Right:
                    tb.CaretIndex++;
                    return;
            }

            var sb = new StringBuilder();
            var oldCaret2 = caret;
            for (var i = 0; i < text.Length; i++)
            {
                // A dash goes before every even index after 0, and each dash inserted before the
                // caret's character moves the caret on by one.
                if (i > 0 && i % 2 == 0)
                {
                    sb.Append('-');
                    if (i < oldCaret2)
                    {
                        caret++;
                    }
                }
                sb.Append(text[i]);
            }
            tb.Text = sb.ToString();
            tb.CaretIndex = caret;
        }
        /// <summary>
        /// Ввод данных в текстовое поле, Ctrl+V (а также Shift+Ins) вставляют ключ из буфера
        /// </summary>

        private void TxtSignaturePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox tb))
            {
                return;
            }
            // A true Tag marks the error message left by a failed paste. The first key clears that
            // message and restores the normal color.
            if (tb.Tag is bool && (bool)tb.Tag)
            {
                tb.Foreground = Normal;
                tb.Tag = false;
                tb.Text = "";
            }
            var ctrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            var shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            // Ctrl+V and Shift+Insert paste. This check comes before ValidateTextBox, which
            // ignores any key while Shift is held.
            if (e.Key == Key.V && ctrl || e.Key == Key.Insert && shift)
            {
                Paste();
                return;
            }
            if (e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Delete || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End)
            {
                ValidateTextBox(tb, "", e.Key);
                e.Handled = true;

            }
            else if (CommonAbout.IsConvertableKey(e.Key))
            {
                e.Handled = true;
                ValidateTextBox(tb, CommonAbout.ConvertToString(e.Key), Key.None);
            }

            // Every key is marked handled, so the text box never applies a keystroke itself, and
            // all visible edits come from ValidateTextBox or Paste.
            e.Handled = true;
        }

        #region Работа с буфером

        private void Paste()
        {
            // When the license manager control rejects the clipboard contents, the key box shows
            // an error in red. Its Tag is set so the next key clears the message.
            if (!UClicenseManager.CheckBuffer())
            {
                txtSignature.Foreground = Red;
                txtSignature.Text = AboutDialogM.Properties.Resources.WindowAbout_WrongKey;
                txtSignature.Tag = true;
            }
        }

        #endregion

        private void PasteBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Pasting is always allowed, because the check happens in Paste.
            e.CanExecute = true;
        }

        private void PasteBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Paste();
        }

        private void GetFullVersion(object sender, RoutedEventArgs e)
        {
            // Opens the license row that was hidden for licensed products and starts clipboard
            // scanning, which Window_Closing stops.
            rowLicense.Height = GridLength.Auto;
            UClicenseManager.StartScanBuffer();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close, whether or not GetFullVersion started scanning.
            UClicenseManager.FinishScanBuffer();
        }
    }
}
