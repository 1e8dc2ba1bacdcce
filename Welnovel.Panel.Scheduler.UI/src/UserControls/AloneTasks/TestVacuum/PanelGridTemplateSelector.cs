/*
 * Chooses the template a parameter grid cell uses to edit a ParamId value. SelectTemplate returns
 * TextTemplate for any container that is not a ContentPresenter; otherwise TemplateByValue checks
 * extended editor plugins, then simple editor plugins, then the kind of the parameter's Info, then
 * its value type. The first match wins, and TextTemplate covers everything else. The templates are
 * plain settable properties filled from outside, and any left unset come back as null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    internal class PanelGridTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextTemplate
        {
            get;
            set;
        }

        public DataTemplate FloatTextTemplate
        {
            get;
            set;
        }

        public DataTemplate IntTextTemplate
        {
            get;
            set;
        }

        public DataTemplate BoolTemplate
        {
            get;
            set;
        }

        public DataTemplate EnumTemplate
        {
            get;
            set;
        }

        public DataTemplate ProgramTemplate
        {
            get;
            set;
        }

        public DataTemplate ExtEditorTemplate
        {
            get;
            set;
        }

        public DataTemplate SimpleExtEditorTemplate
        {
            get;
            set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not a ParamId get no template from this selector.
            if (!(item is ParamId param))
                return null;
            if (!(container is ContentPresenter))
                return TextTemplate;
            return TemplateByValue(param) ?? TextTemplate;
        }

        private DataTemplate TemplateByValue(ParamId param)
        {
            // Each plugin manager is asked with the device-qualified key and with the bare
            // ParameterId, and a hit on either counts. For example, DeviceId "D1" and ParameterId
            // "P7" give the key "D1_P7".
            if (ExtEditPluginManager.Instance[param.DeviceId + "_" + param.ParameterId] != null || ExtEditPluginManager.Instance[param.ParameterId] != null)
                return ExtEditorTemplate;
            if (SimpleExtEditPluginManager.Instance[param.DeviceId + "_" + param.ParameterId] != null || SimpleExtEditPluginManager.Instance[param.ParameterId] != null)
                return SimpleExtEditorTemplate;
            if (param.Info is EnumInfo)
                return EnumTemplate;
            if (param.Info is ProgInfo)
                return ProgramTemplate;
            // When Info is null, the is-checks above and these null-conditional comparisons all
            // fail, so the cell ends on TextTemplate.
            if (param.Info?.Type == typeof(bool))
                return BoolTemplate;
            if (param.Info?.Type == typeof(double))
                return FloatTextTemplate;
            if (param.Info?.Type == typeof(int))
                return IntTextTemplate;
            return TextTemplate;
        }
    }
}
