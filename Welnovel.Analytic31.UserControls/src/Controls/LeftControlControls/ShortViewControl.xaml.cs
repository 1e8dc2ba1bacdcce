using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Controls.LeftControlControls
{
    /// <summary>
    /// Логика взаимодействия для ShortViewControl.xaml
    /// </summary>
    public partial class ShortViewControl : UserControl
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ShortViewControl"/>
        /// </summary>
        public ShortViewControl()
        {
            // Loading the XAML creates the extension selector; unlike ViewControl, this one is not
            // registered in storage here.
            InitializeComponent();
        }
    }
}
