/*
 * Backs a spin-edit control whose edited text lives in TextValue, which raises PropertyChanged on
 * every assignment and sets TextValueIsChanged when the text actually differs. Clicks on the up
 * and down buttons go to the virtual Up and Down methods. The focus, mouse, key and selection
 * handlers are empty virtual hooks, so all behaviour comes from subclasses. The change flag is
 * only ever raised here, so a subclass must clear it once it has turned the text into a value.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Controls.Common
{
    /// <summary>
    /// Interaction logic for BaseSpinEdit.xaml
    /// </summary>
    public partial class BaseSpinEdit : INotifyPropertyChanged
    {
        private string _textValue;

        public BaseSpinEdit()
        {
            InitializeComponent();
        }

        protected virtual void OnKeyDown(object sender, KeyEventArgs e)
        {
        }
        protected virtual void OnLostFocus(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void OnGotFocus(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        protected virtual void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        protected virtual void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reports whether the inner text box itself holds focus, not whether the whole control
        /// does.
        /// </summary>
        protected bool IsTextBoxFocused
        {
            get { return _textBox.IsFocused; }
        }

        protected bool TextValueIsChanged { get; set; }

        public string TextValue
        {
            get { return _textValue; }
            set
            {
                // Assigning the same text leaves the flag as it was, but PropertyChanged is still
                // raised.
                if (_textValue != value)
                {
                    TextValueIsChanged = true;
                }
                _textValue = value;
                OnPropertyChanged("TextValue");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        protected virtual void Up()
        {  
        }

        protected virtual void Down()
        {
        }
        /// <summary>
        /// Button handler; the step itself is decided by whichever subclass overrides Up.
        /// </summary>
        private void UpClick(object sender, RoutedEventArgs e)
        {
            Up();
        }

        private void DownClick(object sender, RoutedEventArgs e)
        {
            Down();
        }
    }
}
