using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.SearchResult.Settings;

namespace Welnovel.Analytic31.UserControls.SetupControls.QualityAnalyse
{
    /// <summary>
    /// Interaction logic for PeakSearchSetup.xaml
    /// </summary>
    public partial class PeakSearchSetup : UserControl
    {
        /// <summary>
        /// Classic integration settings editor; its Settings is filled by MSDComponentsSetup from
        /// ClassicSettings.
        /// </summary>
        public PeakSearchSetup()
        {
            InitializeComponent();
        }

        public IntegrationSettings Settings { set; get; }

        //коэффициент (частота * kue) * MultHeight - достигаем таким образом приемлимого пика
        public static double MultHeight = 0.001;

        /// <summary>
        /// Короткий интервал. Если используется на панели классического метода управления. Тогда только 2 вида проекта 
        /// и можно использовать упорченную панель. 
        /// </summary>
        public bool IsShortMode { set; get; }

        /// <summary>
        /// Скрыть Caption. Для динамической загрузки контрола на классической панели метода.
        /// </summary>
        public bool HideCaption { set; get; }
    }
}
