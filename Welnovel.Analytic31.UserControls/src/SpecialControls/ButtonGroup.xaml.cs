/*
 * A panel holding a main (Ok) button and a secondary (Cancel) button. Click handlers in the
 * code-behind turn presses into a single Click event that carries a Buttons value. Button
 * captions, sub-texts and the Ok enabled state are plain properties that raise PropertyChanged.
 * Button visibility is set through two dependency properties, which allows styling and binding.
 * MinumWidth reads the named buttons' widths directly, so it is only meaningful after
 * InitializeComponent has created them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
    /// <summary>
    /// Панель выбора кнопки (кнопки Ok, Cancel)
    /// </summary>
    public partial class ButtonGroup : INotifyPropertyChanged
    {
        #region Props

        /// <summary>
        /// The captions start from localized resource strings, so the panel shows sensible text
        /// even if OkTitle and CancelTitle are never set.
        /// </summary>
        private string _okTitle = Properties.Resources.ButtonGroup_Применить;
        private string _cancelTitle = Properties.Resources.ButtonGroup_Отмена;
        private string _okSubText;
        private string _cancelSubText;
        private bool _buttonOkIsEnabled = true;

        #endregion

        #region Constructors

        /// <summary>Панель выбора кнопки (кнопки Ok, Cancel)
        /// </summary>
        public ButtonGroup()
        {
            InitializeComponent();
        }
        #endregion
        #region Clicl event

        // ReSharper disable MemberCanBePrivate.Global
        public event ClickDelegate Click;
        // ReSharper restore MemberCanBePrivate.Global

        private void OnClick(Buttons button)
        {
            // The delegate is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a NullReferenceException.
            var handler = Click;
            if (handler != null) 
                handler(button);
        }
        #endregion
        #region Свойства

        /// <summary>
        /// Both visibility flags default to true, so a panel declared without settings shows both
        /// buttons.
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty HaveCancelButtonProperty = DependencyProperty.Register(
            "HaveCancelButton", typeof (bool), typeof (ButtonGroup), new PropertyMetadata(true));

        [Localizable(false)]
        public static readonly DependencyProperty HaveOkButtonProperty = DependencyProperty.Register(
            "HaveOkButton", typeof (bool), typeof (ButtonGroup), new PropertyMetadata(true));
        /// <summary>
        /// Надпись основной кнопки
        /// </summary>
        public string OkTitle
        {
            get
            {
                return _okTitle;
            }
            set
            {
                _okTitle = value;
                OnPropertyChanged("OkTitle");
            }
        }

        /// <summary>
        ///  Описание основной кнопки
        /// </summary>
        public string OkSubText
        {
            get
            {
                return _okSubText;
            }
            set
            {
                _okSubText = value;
                OnPropertyChanged("OkSubText");
            }
        }

        /// <summary>
        ///  Надпись дополнительной кнопки
        /// </summary>
        public string CancelTitle
        {
            get
            {
                return _cancelTitle;
            }
            set
            {
                _cancelTitle = value;
                OnPropertyChanged("CancelTitle");
            }
        }

        /// <summary>
        /// Описание кнопки
        /// </summary>
        public string CancelSubText
        {
            get
            {
                return _cancelSubText;
            }
            set
            {
                _cancelSubText = value;
                OnPropertyChanged("CancelSubText");
            }
        } 
        /// <summary>
        /// The width is the sum of the two buttons' explicit Width values plus 40 for spacing; for
        /// example 100 + 80 + 40 = 220. If either Width was never set, it is NaN and the result is
        /// NaN as well.
        /// </summary>
        public double MinumWidth
        {
            get
            {
                return btnOk.Width + btnCancel.Width + 40;
            }
        }

        public bool HaveCancelButton
        {
            get
            {
                return (bool)GetValue(HaveCancelButtonProperty);
            }
            set
            {
                SetValue(HaveCancelButtonProperty,
                         value);
            }
        }

        public bool HaveOkButton
        {
            get
            {
                return (bool)GetValue(HaveOkButtonProperty);
            }
            set
            {
                SetValue(HaveOkButtonProperty,
                         value);
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged even when the value does not change, as do the caption
        /// and sub-text setters above.
        /// </summary>
        public bool ButtonOkIsEnabled
        {
            get
            {
                return this._buttonOkIsEnabled;
            }
            set
            {
                this._buttonOkIsEnabled = value;
                this.OnPropertyChanged("ButtonOkIsEnabled");
            }
        }
        #endregion
        #region Events

        /// <summary>
        /// The Ok and Cancel buttons are wired to these handlers, which report Buttons.Ok and
        /// Buttons.Cancel through the single Click event.
        /// </summary>
        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            OnClick(Buttons.Ok);
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            OnClick(Buttons.Cancel);
        }

        #endregion
        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var eventHandler = PropertyChanged;

            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// These let a hosting dialog choose which button gets keyboard focus, for example so Enter
        /// or Space acts on it.
        /// </summary>
        public void FocusOkButton()
        {
            btnOk.Focus();
        }

        public void FocusCancelButton()
        {
            btnCancel.Focus();
        }
    }
}
