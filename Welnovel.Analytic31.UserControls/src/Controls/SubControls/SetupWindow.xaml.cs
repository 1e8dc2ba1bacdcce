/*
 * A dialog window that hosts an arbitrary SetupControl and closes through a single CloseCommand
 * whose parameter is Ok or Cancel. Ok is allowed only while IsDataValid holds, which the hosted
 * content changes through SetIsDataValid. Cancel is always allowed. With DoNotCloseOnOk set, Ok
 * raises OnAdditionButtonClick instead of closing. This is the same event the additional button
 * raises, but that button passes a null argument.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Binding = System.Windows.Data.Binding;

namespace Welnovel.Analytic31.UserControls.Controls.SubControls
{
    public partial class SetupWindow : INotifyPropertyChanged
    {
        private string _okTitle = Properties.Resources.SetupWindow_Применить;
        private object _setupControl;

        public SetupWindow()
        {
            // Starts valid, so Ok is allowed until the hosted content reports otherwise.
            IsDataValid = true;
            InitializeComponent();
            CreateCommands();
        }

        /// <summary>
        /// Escape closes the window only when earlier handling has not already marked the key
        /// handled.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;

            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        public string OkTitle
        {
            get { return _okTitle; }
            set
            {
                _okTitle = value;
                OnPropertyChanged("OkTitle");
            }
        }

        private string _additionButtonTitle;

        public string AdditionButtonTitle
        {
            get { return _additionButtonTitle; }
            set
            {
                _additionButtonTitle = value;
                OnPropertyChanged("AdditionButtonTitle");
            }
        }

        public object SetupControl
        {
            get { return _setupControl; }
            set
            {
                _setupControl = value;
                OnPropertyChanged("SetupControl");
            }
        }

        #region private methods

        #region CloseCommand

        public IAnalytic31Command CloseCommand { get; set; }

        private void CreateCommands()
        {
            CloseCommand = Analytic31Command.CreateCommand(CloseCommandExecute, CloseCommandCanExecute);
        }

        /// <summary>
        /// The parameter must be a boxed CloseCommandParam. A null or any other type throws on
        /// unboxing.
        /// </summary>
        private bool CloseCommandCanExecute(object param)
        {
            if (((CloseCommandParam) param) == CloseCommandParam.Cancel)
            {
                return true;
            }
            return IsDataValid;
        }

        private void CloseCommandExecute(object param)
        {
            var dialogResult = ((CloseCommandParam) param) == CloseCommandParam.Ok;

            // In keep-open mode, Ok forwards its parameter to the addition handlers and leaves the
            // dialog result untouched.
            if (dialogResult && DoNotCloseOnOk)
            {
                CallOnAdditionButtonClick(param);
                return;
            }
            GuiUtils.SetDialogResult(this, dialogResult);
            // For a window shown modally, assigning DialogResult also closes it. A non-modal
            // window has to be closed explicitly.
            if (GuiUtils.GetIsModal(this))
            {
                DialogResult = dialogResult;
            }
            else Close();
        }

        #endregion

        public bool IsDataValid { get; private set; }

        /// <summary>
        /// The command is refreshed after the change so that its CanExecute is evaluated against
        /// the new value.
        /// </summary>
        public void SetIsDataValid(bool value)
        {
            IsDataValid = value;
            GuiUtils.Refresh(CloseCommand);
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool DoNotCloseOnOk { get; set; }

        public event Action<object> OnAdditionButtonClick;

        private void CallOnAdditionButtonClick(object param)
        {
            var handler = OnAdditionButtonClick;
            if(null != handler) handler(param);
        }

        /// <summary>
        /// Clearing Content and SetupControl detaches the hosted control from this window once it
        /// closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Content = null;
            SetupControl = null;
            base.OnClosed(e);
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CallOnAdditionButtonClick(null);
        }
    }
}
