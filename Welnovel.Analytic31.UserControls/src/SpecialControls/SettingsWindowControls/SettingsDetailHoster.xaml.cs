/*
 * Shows the edit UI for one settings node in cntControl. When SettingsNodeView changes, the node's
 * own EditControl is used; if it has none, a panel of labelled inputs is built with each input
 * bound to a storage element's CurrentValue. The chosen control is first released from any
 * ContentControl that hosts it. Controls implementing IAnalytic31ScrollableControl get the outer
 * scrollViewer's bars disabled, and all others get automatic bars. A generated panel is handed
 * back to the node through SetEditControl.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.A4MSD.UI.Classes;

namespace Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls
{
    public partial class SettingsDetailHoster
    {
        /// <summary>
        /// Every change to this property, including a change to null, runs OnSettingsChanged
        /// through the SettingsChanged callback.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public static readonly DependencyProperty SettingsNodeViewProperty =
            DependencyProperty.Register("SettingsNodeView", typeof(SettingsNodeView), typeof(SettingsDetailHoster),
                new PropertyMetadata(null, SettingsChanged));

        public SettingsDetailHoster()
        {
            InitializeComponent();
        }

        private static void SettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SettingsDetailHoster) d).OnSettingsChanged();
        }

        public SettingsNodeView SettingsNodeView
        {
            get { return (SettingsNodeView) GetValue(SettingsNodeViewProperty); }
            set { SetValue(SettingsNodeViewProperty, value); }
        }

        private void OnSettingsChanged()
        {
            try
            {
                SettingsNodeView setProp = SettingsNodeView;
                if (setProp == null)
                {
                    // A null node leaves the host empty.
                    cntControl.Content = null;
                    return;
                }

                object settingsControl = setProp.EditControl ?? CreateDefaultEditControl(setProp);
                // Уберём родителя
                var parent = (settingsControl as UIElement).FindVisualParentStrong<ContentControl>();
                // A WPF element can have only one logical parent. A control shown earlier in
                // another ContentControl must therefore be released before it becomes cntControl's
                // Content below.
                if (parent != null)
                    parent.Content = null;

                // Решим, нужно ли показывать скроллера
                if (settingsControl is IAnalytic31ScrollableControl)
                {
                    // Scrollable controls do their own scrolling. Disabled outer bars make the
                    // ScrollViewer give them the viewport's size instead of unbounded space.
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
                else
                {
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }

                cntControl.Content = settingsControl;
            }
            catch (Exception exception)
            {
                // Exceptions are logged with false passed and are not rethrown, so a bad node does
                // not break the window.
                StaticLog.Log(exception, false);
            }
        }

        /// <summary>
        /// Elements whose type is etUnknown are skipped. A bool element becomes a CheckBox with the
        /// key as its caption. Int and double elements become a key label followed by an IntTextBox
        /// or DoubleTextBox. Any other type gets only the label.
        /// </summary>
        private object CreateDefaultEditControl(SettingsNodeView settings)
        {
            var panelSettings = new StackPanel();
            var setChildren = panelSettings.Children;
            foreach (var universalStorageElement in settings.Elements)
            {
                if (Storage.GetElementType(universalStorageElement) == ElementType.etUnknown)
                    continue;

                var textBlock = new TextBlock {Text = universalStorageElement.Key};
                UIElement child = null;
                switch (Storage.GetElementType(universalStorageElement))
                {
                    case ElementType.etBool:
                        child = Create(new CheckBox(), universalStorageElement, ToggleButton.IsCheckedProperty);
                        ((CheckBox)child).Content = textBlock;
                        // The label is already the CheckBox content, so clearing it keeps it from
                        // being added to the panel a second time below.
                        textBlock = null;
                        break;

                    case ElementType.etInt:
                        child = Create(new Welnovel.Controls.Common.IntTextBox(), universalStorageElement, Welnovel.Controls.Common.IntTextBox.ValueProperty);
                        break;

                    case ElementType.etDouble:
                        child = Create(new Welnovel.Controls.Common.DoubleTextBox(), universalStorageElement, Welnovel.Controls.Common.DoubleTextBox.ValueProperty);
                        break;
                }

                if (textBlock != null)
                    setChildren.Add(textBlock);

                if (child != null)
                    setChildren.Add(child);
            }

            // The generated panel is passed to the node through SetEditControl, just as
            // CreateSettings does for supplied controls.
            settings.SetEditControl(panelSettings);
            return panelSettings;
        }

        /// <summary>
        /// Gives every input the same margin, 2 above and 1 below, and binds the given property to
        /// the storage element's CurrentValue. The binding mode is that property's default.
        /// </summary>
        private FrameworkElement Create(FrameworkElement element, IUniversalStorageElement universalStorageElement, DependencyProperty property)
        {
            element.Margin = new Thickness(0, 2, 0, 1);
            BindingOperations.SetBinding(element, property, new Binding("CurrentValue") {Source = universalStorageElement});
            return element;
        }
    }
}
