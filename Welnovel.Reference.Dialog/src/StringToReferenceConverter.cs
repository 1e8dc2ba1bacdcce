/*
 * Binding converter that maps a reference name to a ReferenceWrapper. It uses the MainWindow that
 * is the DataContext of the element passed as the parameter. Unknown names resolve to the embedded
 * reference, and the new-item marker gets an unused name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.Reference.Dialog.Helpers;

namespace Welnovel.Reference.Dialog
{
    class StringToReferenceConverter  : ConverterBase<StringToReferenceConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each guard returns Binding.DoNothing when the parameter, DataContext or value is of
            // the wrong type, or when the name is empty.
            if (!(parameter is FrameworkElement element))
                return Binding.DoNothing;
            if (!(element.DataContext is MainWindow window))
                return Binding.DoNothing;

            if (!(value is string))
                return Binding.DoNothing;

            var name = (string)value;
            if (string.IsNullOrEmpty(name))
                return Binding.DoNothing;

            // Не такой эталон - встраиваем в текущий. (Если такого имени нет, или имя не найдено).
            if (!window.ReferenceManager.ReferenceNames.Contains(name) && name != ReferenceWrapper.NewReferenceItem)
                return window.EmbeddedReference;

            if (name == ReferenceWrapper.NewReferenceItem)
            {
                name = Dialog.Properties.Resources.StringToReferenceConverter_NewReference;
                int i = 1;
                // Digits pile up rather than replace one another: if the base name and base+"1"
                // both exist, the next name tried is base+"12".
                while (window.ReferenceManager.ReferenceNames.Contains(name))
                {
                    name += i.ToString();
                    ++i;
                }
            }

            return new ReferenceWrapper(name, window.ReferenceManager.GetReference(name), window.WorkFolder, null, window.TableOrder);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
