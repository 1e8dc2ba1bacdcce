/*
 * Backs a XAML user control with two bindable dependency properties: the ProcessIdentification
 * being edited and a list of component names. Both stay null until a parent sets or binds them.
 * The control also implements INotifyPropertyChanged for its own change notices.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Recognition.Process.UI.SubSettings 
{
    public partial class IdentificationSettingsEdit : UserControl, INotifyPropertyChanged 
    {
        public static readonly DependencyProperty ProcessIdentificationProperty = DependencyProperty.Register(
            "ProcessIdentification", typeof(ProcessIdentification), typeof(IdentificationSettingsEdit), new PropertyMetadata(default(Model.ProcessIdentification)));

        public static readonly DependencyProperty ComponentsProperty = DependencyProperty.Register(
            "Components", typeof (IEnumerable<string>), typeof (IdentificationSettingsEdit), new PropertyMetadata(default(IEnumerable<string>)));

        public IdentificationSettingsEdit() 
        {
            InitializeComponent();
        }

        public ProcessIdentification ProcessIdentification
        {
            get { return (ProcessIdentification)GetValue(ProcessIdentificationProperty); }
            set { SetValue(ProcessIdentificationProperty, value); }
        }

        public IEnumerable<string> Components
        {
            get { return (IEnumerable<string>)GetValue(ComponentsProperty); }
            set { SetValue(ComponentsProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler to a local first, so a subscriber leaving between the null check and
        /// the call cannot cause a null reference.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName) 
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
