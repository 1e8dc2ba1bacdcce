/*
 * Shows a title for a DMDFoundResult assigned through the Peak dependency property and fills
 * viewerBase with that peak's instrument configuration list. Setting Peak from code or a binding
 * makes WPF call the static PeakChanged callback, which routes to the instance's OnPeakChanged;
 * that builds the Title text, and the Title setter raises PropertyChanged so bindings to Title
 * refresh.
 */
using System.ComponentModel;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Информация о пике компоненты детектора ПДА
    /// </summary>
    public partial class PDALibraryPeakInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// The default value is null, and PeakChanged runs only when the stored value actually
        /// changes.
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty PeakProperty =
            DependencyProperty.Register("Peak", typeof (DMDFoundResult), typeof (PDALibraryPeakInfo),
                                        new PropertyMetadata(null, PeakChanged));

        public PDALibraryPeakInfo()
        {
            InitializeComponent();
        }

        private string _title;

        private static void PeakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PDALibraryPeakInfo) d).OnPeakChanged();
        }

        public DMDFoundResult Peak
        {
            get { return (DMDFoundResult) GetValue(PeakProperty); }
            set { SetValue(PeakProperty, value); }
        }

        private void OnPeakChanged()
        {
            var data = Peak;
            // A null result clears the title but leaves viewerBase.Items as it was.
            if (data == null)
            {
                Title = string.Empty;
                return;
            }

            var peak = data.Peak;

            // Format arguments in order: component name, library name, retention time, and the X
            // of the peak top.
            Title = string.Format(Properties.Resources.PDALibraryPeakInfo_OnPeakChanged_Компонент___0__Библиотека___1__Время_удерживания___2__Время_выхода___3_,
                                  peak.Name, data.Library.Name, peak.RetentionTime, peak.Top.X);

            // The list is rebuilt from the peak's instrument on every non-null change, with false
            // passed as the second argument.
            viewerBase.Items = ModelExtension.GetModeConfigList(peak.Instrument, false);
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Вызов события OnPropertyChanged.
        /// </summary>
        /// <param name="propertyName"></param>
        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
