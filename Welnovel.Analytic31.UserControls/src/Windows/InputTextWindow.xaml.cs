/*
 * Dialog window for entering text. Setup fills the title, text and caption. Ok closes with a true
 * result only if CheckDelegate accepts the window. Other buttons close with a false result.
 * InputText and CaptionInputText raise change notifications so bindings update.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Analytic31.UserControls.Windows
{
    /// <summary>
    /// Окно ввода содержания
    /// </summary>
    public partial class InputTextWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Делегат проверки корректности заполнения окна
        /// </summary>
        public Func<InputTextWindow, bool> CheckDelegate;

        /// <summary>
        /// A callback given the window and returning whether its input is acceptable. When it is
        /// null, input is always accepted.
        /// </summary>
        public InputTextWindow()
        {
            InitializeComponent();
        }

        public void Setup(string title, string inputText, string captionInputText)
        {
            Title = title;
            // Setting through the properties raises change notifications for the bound controls.
            InputText = inputText;
            CaptionInputText = captionInputText;
        }

        void OnClick(SpecialControls.Buttons button)
        {
            switch (button)
            {
                case SpecialControls.Buttons.Ok:
                    // A failed check returns here, so the window stays open with the input as
                    // entered.
                    if (!OnCheck())
                        return;

                    break;
                default:
                    break;
            }

            // Any button other than Ok closes with false without running the check.
            DialogResult = button == SpecialControls.Buttons.Ok;
            Close();
        }

        bool OnCheck()
        {
            if (CheckDelegate != null)
                return CheckDelegate(this);

            return true;
        }

        #region Свойства


        string _captionInputText;
        public string CaptionInputText
        {
            get
            {
                return _captionInputText;
            }
            set
            {
                _captionInputText = value;
                OnPropertyChanged("CaptionInputText");
            }
        }
        string _inputText;
        public string InputText
        {
            get
            {
                return _inputText;
            }
            set
            {
                // Raises a notification so controls bound to the text refresh.
                _inputText = value;
                OnPropertyChanged("InputText");
            }
        }

        #endregion

        #region Implementing INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
