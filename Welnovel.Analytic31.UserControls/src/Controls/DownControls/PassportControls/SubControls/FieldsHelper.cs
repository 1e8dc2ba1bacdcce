/*
 * Static helpers for building passport field editors in code. AddEditor binds one or two
 * properties of an element to paths on its inherited DataContext, gives it a top margin and a grid
 * cell, and adds it to a panel's children. SetupGLPElements ties four field paths to named
 * permissions in Common.UserRights: the editor is enabled only while the permission is true, and
 * otherwise shows a tooltip with the matching resource message. SetupReadOnly binds a TextBox's
 * read-only state and background to a PassportField. The two converters turn those booleans into a
 * brush or tooltip text, each through a shared instance created on first use.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
    public static class FieldsHelper
    {
        [Localizable(false)]
        public static void SetupGLPElements(FrameworkElement element, string path)
        {
            var rights = Common.UserRights;
            // Paths other than these four leave the element untouched. "User" is tied to the
            // NotHaveAccounts permission rather than a change permission.
            if (path == "Purpose")
            {
                ApplyPermitBinding(element,"ChangePurpose",Properties.Resources.PassportBaseNew_SetupGLPElements_Редактирование_назначения_хроматограммы_запрещено_администратором);
            }
            else if (path == "Sample.Name")
            {
                ApplyPermitBinding(element, "ChangeSampleName", Properties.Resources.PassportBaseNew_SetupGLPElements_Редактрирование_названия_пробы_запрещено_администратором);
            }
            else if (path == "Sample.Volume")
            {
                ApplyPermitBinding(element, "ChangeVolume", Properties.Resources.PassportBaseNew_SetupGLPElements_Редактирование_объёма_запрещено_администратором);
            }
            else if (path == "User")
            {
                ApplyPermitBinding(element, "NotHaveAccounts", Properties.Resources.PassportBaseNew_SetupGLPElements_Редактрировать_имя_оператора_нельзя__потому_что_в_системе_есть_пользователи);
            }
        }

        public static void ApplyPermitBinding(UIElement element, string permitName, string toolTip)
        {
            var rights = Common.UserRights;
            // IsEnabled and the tooltip bind to the same permission on the same source, so they
            // switch together. True enables the element with an empty tooltip; false disables it
            // and shows toolTip.
            BindingOperations.SetBinding(element, UIElement.IsEnabledProperty, new Binding(permitName) { Source = rights});
            BindingOperations.SetBinding(element, FrameworkElement.ToolTipProperty, new Binding(permitName)
            {
                Source = rights,
                Converter = PermitToHint.Instance,
                ConverterParameter = toolTip
            });
            // WPF does not show tooltips on disabled elements by default, so without this call the
            // explanatory message would never appear.
            ToolTipService.SetShowOnDisabled(element, true);
        }

        public static void SetupReadOnly(FrameworkElement element, PassportField field)
        {
            // Any element that is not a TextBox is left unchanged.
            var textBox = element as TextBox;
            if (textBox == null)
            {
                return;
            }
            // Keeps the caret visible while read-only so the text can still be navigated and
            // selected.
            textBox.IsReadOnlyCaretVisible = true;
            BindingOperations.SetBinding(textBox, TextBoxBase.IsReadOnlyProperty,
                new Binding(@"IsReadOnly") { Source = field });
            BindingOperations.SetBinding(textBox, Control.BackgroundProperty,
                new Binding(@"IsReadOnly") { Source = field, Converter = ReadOnlyConverter.Instance });
        }

        public static FrameworkElement AddEditor(UIElementCollection collection, DependencyObject obj, DependencyProperty property,string path,int curRow,int curColumn)
        {
            // The binding has no Source, so it resolves against the element's DataContext.
            BindingOperations.SetBinding(obj, property, CreateBinding(path));
            // SetupElement casts obj to FrameworkElement, so a DependencyObject of another kind
            // throws InvalidCastException here.
            var editor = SetupElement(collection, obj, curRow, curColumn);
            return editor;
        }
        public static FrameworkElement AddEditor(UIElementCollection collection, DependencyObject obj, DependencyProperty property1, DependencyProperty property2, string path1,string path2, int curRow, int curColumn)
        {
            BindingOperations.SetBinding(obj, property1, CreateBinding(path1));
            BindingOperations.SetBinding(obj, property2, CreateBinding(path2));
            var editor  = SetupElement(collection, obj, curRow, curColumn);
            return editor;
        }

        public static Binding CreateBinding(string path)
        {
            // The PropertyChanged trigger pushes each change to the source immediately; a TextBox
            // would otherwise update only on lost focus.
            return new Binding(path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        }

        public static FrameworkElement SetupElement(UIElementCollection collection, object obj, int curRow, int curColumn)
        {
            var element = (FrameworkElement) obj;
            // A 3-unit top margin separates consecutive rows; curRow and curColumn place the
            // element in the parent Grid.
            element.Margin = new Thickness(0, 3, 0, 0);
            Grid.SetRow(element, curRow);
            Grid.SetColumn(element, curColumn);
            collection.Add(element);
            return element;
        }

        public static TextBlock CreateTextBlock(string name)
        {
            return new TextBlock {Text = name};
        }
    }

    internal class ReadOnlyConverter : Welnovel.Controls.Common.ValueConverter
    {
        private static ReadOnlyConverter _instance;

        public static ReadOnlyConverter Instance
        {
            get { return _instance ?? (_instance = new ReadOnlyConverter()); }
        }

        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a bool. Editable (false) gives white; read-only (true) gives light
            // gray.
            if (!((bool)value))
            {
                return Brushes.White;
            }
            return Brushes.LightGray;
        }
    }

    internal class PermitToHint : Welnovel.Controls.Common.ValueConverter
    {
        private static PermitToHint _instance;

        public static PermitToHint Instance
        {
            get { return _instance ?? (_instance = new PermitToHint()); }
        }

        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter carries the message for the denied case. An allowed permission yields
            // an empty string.
            if (!((bool)value))
            {
                return parameter.ToString();
            }
            return string.Empty;
        }

    }
}
