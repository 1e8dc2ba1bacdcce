/*
 * Chooses the editor cell template for programmable parameters; both paths, for a non-ProgParam
 * item and for a ProgParam, end in TextTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.UI.Converters;

namespace Welnovel.Panel.UI.Selectors
{
    internal class ProgrammableParamsEditorCellTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BoolTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate EnumTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var progParam = item as ProgParam;
            // Items that are not ProgParam, including null, get TextTemplate.
            if (progParam == null)
            {
                return TextTemplate;
            }
            var value = progParam.Value;

            return TextTemplate;
        }
    }
}
