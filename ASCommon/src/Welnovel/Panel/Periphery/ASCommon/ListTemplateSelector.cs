/*
 * Chooses the data template for each parameter row of a list box from the parameter's type,
 * through one lazily created shared instance. Each MethodEditList constructor assigns its template
 * properties, so the templates set by the most recent constructor are the ones in use. Items that
 * aren't a BaseParameter get null, which leaves WPF's default item display.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public class ListTemplateSelector : DataTemplateSelector
    {
        private static ListTemplateSelector _instance;
        public static ListTemplateSelector Instance
        {
            get { return _instance ?? (_instance = new ListTemplateSelector()); }
        }

        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate BoolTemplate { get; set; }
        public DataTemplate IntTemplate { get; set; }
        public DataTemplate EnumTamplate { get; set; }
        public DataTemplate DoubleArrayTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var p = item as BaseParameter;
            if (p == null)
            {
                return null;
            }

            switch (p.Type)
            {
                case ParameterType.Enum:
                    return EnumTamplate;
                case ParameterType.Bool:
                    return BoolTemplate;
                case ParameterType.Int:
                    return IntTemplate;
                case ParameterType.Double:
                    // A double parameter gets DoubleArrayTemplate only when it is a
                    // Parameter<double> with a non-null Values collection; every other double, and
                    // any type without a case, gets DefaultTemplate.
                    var pdv = p as Parameter<double>;
                    if (pdv != null)
                    {
                        if (pdv.Values != null)
                        {
                            return DoubleArrayTemplate;
                        }
                        return DefaultTemplate;
                    }
                    return DefaultTemplate;
            }

            return DefaultTemplate;
        }
    }
}
