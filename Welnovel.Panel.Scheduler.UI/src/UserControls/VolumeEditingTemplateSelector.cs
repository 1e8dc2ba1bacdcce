using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Picks the volume cell template by whether the row's plugin supports volume editing.
    /// </summary>
    class VolumeEditingTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The read only template.
        /// </summary>
        public DataTemplate ReadOnlyTemplate { get; set; }

        /// <summary>
        /// The template with a textbox.
        /// </summary>
        public DataTemplate EditableTemplate { get; set; }

        /// <summary>
        /// Selects the right template for a given template.
        /// </summary>
        /// <param name="item">The item the binding refers to.</param>
        /// <param name="container"></param>
        /// <returns>The real <see cref="DataTemplate"/> to use.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var line = item as AnalysisTask;
            // Non-task rows get an empty template.
            if (line == null)
                return new DataTemplate();
            return line.PeripheralPlugin is Welnovel.Panel.Peripheral.Common.IVolumeEditingPlugin ? EditableTemplate : ReadOnlyTemplate;
        }
    }
}
