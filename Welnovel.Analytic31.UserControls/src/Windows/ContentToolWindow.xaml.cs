/*
 * Dialog window that shows an arbitrary object as its content. It exposes change notifications for
 * ContentToShow and OkType. It can close with or without a dialog result, and it drops its content
 * references on close.
 */
using System;
using System.ComponentModel;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Windows
{
    /// <summary>
    /// Окно для показа определенного контрола в кач-ве диалогового окна.
    /// </summary>
    public partial class ContentToolWindow : INotifyPropertyChanged
    {
        public ContentToolWindow()
        {
            InitializeComponent();
        }

        bool _okType;
        public bool OkType
        {
            get
            {
                return _okType;
            }
            set
            {
                _okType = value;
                // The notification lets bindings follow the change.
                OnPropertyChanged("OkType");
            }
        }

        private object _contentToShow;

        public object ContentToShow
        {
            get
            {
                return _contentToShow;
            }
            set
            {
                _contentToShow = value;
                OnPropertyChanged("ContentToShow");
            }
        }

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

        private void ButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes without setting DialogResult.
            Close();
        }

        public bool? MyDialogResult { get; set; }

        /// <summary>
        /// Окно будет закрыто с указанием результата диалога.
        /// </summary>
        /// <param name="result"></param>
        public void CloseWithResult(bool? result)
        {
            MyDialogResult = result;
            base.DialogResult = result;
            Close();
        }

        void ButtonGroupClick(Buttons button)
        {
            // Ok gives true and any other button gives false.
            DialogResult = button == Buttons.Ok;
            Close();
        }

        /// <summary>
        /// Устанавливает фокус на невидимый элемент, тем самым предотвращается некорректная работа TabControl контролов
        /// </summary>
        public void FocusCostyl()
        {
            // Moves keyboard focus to btnCostyl.
            btnCostyl.Focus();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs after base closing, then clears Content and ContentToShow so the window no
            // longer references the shown object. The setter also notifies bindings of null.
            base.OnClosed(e);

            this.Content = null;
            ContentToShow = null;
        }
    }
}
