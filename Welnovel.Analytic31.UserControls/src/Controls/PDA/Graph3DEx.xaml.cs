using System.ComponentModel;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.CommonClasses.UI.Properties;
using Welnovel.DataGridHelper;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Логика взаимодействия для Graph3DEx.xaml
    /// </summary>
    public partial class Graph3DEx : IAnalytic31Graph3DControl
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public Graph3DEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Устанавливает идентификатор элемента для сохранения настроек
        /// </summary>
        [Localizable(false)]
        public void SetId(string id, UniversalStorage storage)
        {
            // Settings persistence is delegated to the inner Graph3D; this wrapper keeps no state
            // of its own.
            graph3D.SetId(id, storage);
        }

        /// <summary>
        /// Настройки графика
        /// </summary>
        public Graph3DSettings Graph3DSettings
        {
            get { return graph3D.Graph3DSettings; }
        }

        /// <summary>
        /// Принудительная перерисовка графика
        /// </summary>
        /// <param name="inRecord">Перерисовка во время записи, особый случай</param>
        public void Redraw(bool inRecord)
        {
            // inRecord is forwarded unchanged to the inner chart.
            graph3D.Redraw(inRecord);
        }
    }
}
