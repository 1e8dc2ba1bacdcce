/*
 * Code-behind for the triangle settings control. It holds a TriangleSettings object in Settings, a
 * plain auto-property that notifies no binding when replaced.
 */
using System.Windows.Controls;
using Welnovel.A4MSD.SearchResult.Settings;

namespace Welnovel.Analytic31.UserControls.SetupControls.QualityAnalyse
{
    /// <summary>
    /// Логика взаимодействия для ImpruvedTriangleSetup.xaml
    /// </summary>
    public partial class ImpruvedTriangleSetup : UserControl
    {
        public ImpruvedTriangleSetup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Сеттинги.
        /// </summary>
        public TriangleSettings Settings { set; get; }
    }
}
