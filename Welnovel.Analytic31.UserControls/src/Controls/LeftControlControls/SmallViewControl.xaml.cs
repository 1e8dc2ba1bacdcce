/*
 * Code-behind for a XAML-defined control; the constructor only loads its markup through
 * InitializeComponent, so layout and bindings live entirely in the XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.SpecialControls;

namespace Welnovel.Analytic31.UserControls.Controls.LeftControlControls
{
    /// <summary>
    /// Логика взаимодействия для SmallViewControl.xaml
    /// </summary>
    public partial class SmallViewControl : UserControl
    {
        public SmallViewControl()
        {
            InitializeComponent();
        }
    }
}
