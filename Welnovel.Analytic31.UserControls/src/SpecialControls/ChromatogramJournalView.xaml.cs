/*
 * Shows a chromatogram calculation journal by package. A single ChromatogramPackageBind instance
 * lives for the life of the control, and it is rebound to the control's DataContext each time that
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
    /// <summary>
    /// UserControl для вывода журнала вычислений результатов хроматограмм по пакетам
    /// </summary>
    public partial class ChromatogramJournalView : UserControl
    {
        private readonly ChromatogramPackageBind _chromatogramPackageBind = new ChromatogramPackageBind(false);

        /// <summary>UserControl для вывода журнала вычислений результатов хроматограмм по пакетам.
        /// </summary>
        public ChromatogramJournalView()
        {
            InitializeComponent();
        }

        public ChromatogramPackageBind ChromatogramPackageBind
        {
            get
            {
                return _chromatogramPackageBind;
            }
        }

        /// <summary>
        /// Each DataContext change, including one to null, passes the new context to the same
        /// binder instance rather than creating a new one.
        /// </summary>
        private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _chromatogramPackageBind.Bind(DataContext);
        }

        public void ClearData()
        {
            // Only the grid's ItemsSource is detached, and the binder keeps its current binding.
            dataGrid.ItemsSource = null;
        }
    }
}
