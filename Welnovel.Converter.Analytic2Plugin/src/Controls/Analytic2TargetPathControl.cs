using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Welnovel.Converter.CommonTypes.Visual;

namespace Welnovel.Converter.Analytic2Plugin.Controls
{
    /// <summary>
    /// Target of a conversion into Analytic 2.x: one of the projects registered for it; Path is the
    /// chosen project's .ANP file.
    /// </summary>
    public class Analytic2TargetPathControl : TargetPathControlBase
    {
        public Analytic2TargetPathControl()
        {
            var projects = new ComboBox
            {
                ItemsSource = AnlProjectManager.GetRecords().ToList(),
                DisplayMemberPath = "Name",
                SelectedValuePath = "Path"
            };
            projects.SetBinding(Selector.SelectedValueProperty, new Binding("Path") { Source = this, Mode = BindingMode.TwoWay });
            Content = projects;
        }
    }
}
