/*
 * One shared UserControl whose XAML resources hold data templates that grouping rules fetch by
 * key.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
    /// <summary>
    /// Interaction logic for TemplateControl.xaml
    /// </summary>
    public partial class TemplateControl : UserControl
    {
        /// <summary>
        /// Built once when the type is first used; the private constructor allows no other
        /// instance.
        /// </summary>
        private static readonly TemplateControl _instance = new TemplateControl();
        private TemplateControl()
        {
            InitializeComponent();
        }

        public static TemplateControl Instance
        {
            get { return _instance; }
        }

        public DataTemplate this[string key]
        {
            get
            {
                // The as cast gives null for a missing key or a resource that isn't a
                // DataTemplate.
                return Resources[key] as DataTemplate;
            }
        }
    }
}
