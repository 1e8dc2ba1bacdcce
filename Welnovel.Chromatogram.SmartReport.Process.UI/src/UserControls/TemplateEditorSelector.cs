/*
 * Picks a template per item: a SmartReportWrapper gets OldTemplate when OldMode is set and
 * SmartTemplate otherwise. Any other item gets null, leaving the default template choice to WPF.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.SmartReport.Process.Wrappers;

namespace Welnovel.Chromatogram.SmartReport.Process.UI.UserControls
{
    class TemplateEditorSelector : DataTemplateSelector
    {
        public DataTemplate SmartTemplate { get; set; }
        public DataTemplate OldTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var template = item as SmartReportWrapper;
            if (template == null) return null;
            return template.OldMode ? OldTemplate : SmartTemplate;
        }
    }
}
