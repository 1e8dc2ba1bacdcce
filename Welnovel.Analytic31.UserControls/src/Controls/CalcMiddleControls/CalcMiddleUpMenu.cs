/*
 * Menu control whose code-behind only loads its markup in the constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Controls.CalcMiddleControls {
    public partial class CalcMiddleUpMenu {
        #region Constructors

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"), SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        public CalcMiddleUpMenu() {
            InitializeComponent();
        }

        #endregion
    }
}
