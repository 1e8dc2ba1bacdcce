/*
 * Adds user-defined extras to the chromatogram reached through the control's DataContext. A
 * DataContext change rebinds the shared ChromatogramBind. The Add command, enabled only while that
 * bind holds a chromatogram, appends an Extra in group "Input" with a type-derived unique key, a
 * default value and a localized name. It then scrolls the enclosing ScrollViewer to the bottom.
 * The append button opens a popup of menu items, each of which closes the popup when clicked.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.A4MSD.UI.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.ExtrasEditor
{
    public partial class UserFieldEditor
    {
        private void CreateCommands()
        {
            // The command parameter is unboxed to UserFieldType, so a parameter of any other type
            // throws InvalidCastException.
            Add = Analytic31Command.CreateCommand(
                a=> AddNewUserField((UserFieldType)a),
                a=> AddNewUserFieldCanExecute());
        }

        public IAnalytic31Command Add { get; private set; }
        public void AddNewUserField(UserFieldType type)
        {
            var chromatogram = _chromatogramBind.Chromatogram;
            // AddNewUserField is public and can be called without the command's can-execute check,
            // so the null chromatogram case is handled here as well.
            if (chromatogram == null)
            {
                return;
            }
            var extras = chromatogram.Extras;
            // The key is computed against the current extras before the new one is added, so it
            // cannot collide with any of them.
            var key = GetFreeKey(type, extras);
            extras.Add(new Extra
                           {
                               Key = key, 
                               Group = "Input",
                               Value = GetValue(type, false),
                               Name = GetValue(type,true) as string
                           });
            var scroll = VisualHelper.FindVisualParent<ScrollViewer>(this);
            if (scroll != null)
            {
                scroll.ScrollToBottom();
            }
        }

        /// <summary>
        /// With isName false this yields the initial Value, whose runtime type decides the editor
        /// ExtraEditor builds. Digit gives 0.0, a double, so a DoubleTextBox. String gives "", so a
        /// text box. DateTime gives the current time. An unknown type returns an empty string for
        /// both the name and the value.
        /// </summary>
        private object GetValue(UserFieldType type, bool isName)
        {
            switch (type)
            {
                case UserFieldType.Digit:
                    return isName ? Properties.Resources.UserFieldEditor_Число : (object)0.0;
                case UserFieldType.String:
                    return isName ? Properties.Resources.UserFieldEditor_Строка : (object)string.Empty;
                case UserFieldType.DateTime:
                    return isName ? Properties.Resources.UserFieldEditor_Дата : (object)DateTime.Now;
                default:
                    return string.Empty;
            }
        }

        [Localizable(false)]
        public string GetFreeKey(UserFieldType type, Welnovel.Chromatogram.Model.Extras extras)
        {
            // The enum name forms the base, for example "UserDigit". If "UserDigit" and
            // "UserDigit1" already exist, the loop tries "UserDigit1" and then "UserDigit2", and
            // returns "UserDigit2".
            var baseName = string.Format("User{0}", type);
            int i = 1;
            var key = baseName;
            while (extras.Any(a=>a.Key == key))
            {
                key = string.Format("{0}{1}", baseName, (i++));
            }
            return key;
        }

        public bool AddNewUserFieldCanExecute()
        {
            return _chromatogramBind.Chromatogram != null;
        }

        private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();
        public UserFieldEditor()
        {
            InitializeComponent();
            CreateCommands();
            // Only MenuItems already in pnl when the constructor runs get the handler that closes
            // the popup.
            foreach (object obj in pnl.Children)
            {
                var mi = obj as MenuItem;
                if (mi != null)
                {
                    mi.Click += (_, __) => pop.IsOpen = false;
                }
            }
        }

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(UserFieldEditor), new PropertyMetadata(ScrollBarVisibility.Auto));
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }
        public ChromatogramBind ChromatogramBind
        {
            get { return _chromatogramBind; }
        }
        private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext is ignored, so the bind keeps the previous chromatogram instead
            // of being cleared.
            if (DataContext == null)
            {
                return;
            }
            _chromatogramBind.Bind(DataContext);
        }

        /// <summary>
        /// Passes false to IsUserField and keeps only the extras it accepts.
        /// </summary>
        public bool OnFilter(Extra extra)
        {
            return extra.IsUserField(false);
        }

        private void btnAppend_Click(object sender, RoutedEventArgs e)
        {
            pop.IsOpen = true;
            pop.StaysOpen = false;
        }
    }
}
