/*
 * Picks the cell template for a Param in the panel grid. Items that are not a Param get no
 * template, and containers other than a ContentPresenter always get TextTemplate. For a
 * ContentPresenter, the first match wins in this order: a registered external editor, a simple
 * external editor, the kind of Info, then the value type, with TextTemplate as the fallback.
 */
using System.Windows;
using System.Windows.Controls;

using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.UI.Controls.TemplateSelectors
{
    class PanelGridTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate FloatTextTemplate { get; set; }
        public DataTemplate IntTextTemplate { get; set; }

        public DataTemplate BoolTemplate { get; set; }
        public DataTemplate EnumTemplate { get; set; }
        public DataTemplate ProgramTemplate { get; set; }
        
        public DataTemplate ExtEditorTemplate { get; set; }
        public DataTemplate SimpleExtEditorTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var param = item as Param;
            if (param == null)
                return null;

            if (container is ContentPresenter)
                return TemplateByValue(param) ?? TextTemplate;

            return TextTemplate;
        }

        private DataTemplate TemplateByValue(Param param)
        {
            // Plugins are looked up first under the device-specific key DeviceId_ParamId, so
            // device 3 and param "Speed" give "3_Speed", then under ParamId alone; a full editor
            // wins over a simple one.
            if (ExtEditPluginManager.Instance[param.Id.DeviceId + "_" + param.Id.ParamId] != null || ExtEditPluginManager.Instance[param.Id.ParamId] != null)
                return ExtEditorTemplate;

            if (SimpleExtEditPluginManager.Instance[param.Id.DeviceId + "_" + param.Id.ParamId] != null || SimpleExtEditPluginManager.Instance[param.Id.ParamId] != null)
                return SimpleExtEditorTemplate;

            if (param.Info is EnumInfo)
                return EnumTemplate;
            if (param.Info is ProgInfo)
                return ProgramTemplate;
            if (param.Info.Type == typeof(bool))
                return BoolTemplate;
            if (param.Info.Type == typeof(double))
                return FloatTextTemplate;
            if (param.Info.Type == typeof(int))
                return IntTextTemplate;
            
            return TextTemplate;
        }
    }
}
