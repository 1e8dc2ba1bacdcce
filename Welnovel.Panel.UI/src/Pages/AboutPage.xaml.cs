/*
 * Builds the About view on the first read of Instance and returns that same control afterwards;
 * the private constructor makes Instance the only way to get one.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Interaction logic for AboutPage.xaml
    /// </summary>
    public partial class AboutPage : UserControl
    {
        internal static AboutPage _instance;

        private AboutPage()
        {
            InitializeComponent();
        }

        public static AboutPage Instance
        {
            get
            {
                return _instance ?? (_instance = new AboutPage());
            }

        }
    }
}
