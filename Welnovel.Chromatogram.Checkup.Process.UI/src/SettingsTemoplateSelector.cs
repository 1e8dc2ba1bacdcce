/*
 * Picks the protocol template for CommonSettings items and the detector template for any other
 * item, including null.
 */
namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    using System.Windows;
    using System.Windows.Controls;

    class SettingsTemoplateSelector : DataTemplateSelector
    {
        public DataTemplate ProtocolTemplate { get; set; }
        public DataTemplate DetectorTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item is CommonSettings ? ProtocolTemplate : DetectorTemplate;
        }
    }
}
