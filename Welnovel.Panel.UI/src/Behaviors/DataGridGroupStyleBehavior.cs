using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Behaviors
{
    // derived from List<T> simply for a short identifier in XAML
    public class GroupStyles : List<GroupStyle>
    {  
    }

    /// <summary>
    /// Contains attached properties for the DataGrid control. 
    /// </summary>
    public static class DataGridGroupStyleBehavior
    {
        #region Public Properties
        /// <summary>
        /// Identifies the GroupStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupStyleProperty =
            DependencyProperty.RegisterAttached("GroupStyle", typeof(GroupStyle), typeof(DataGridGroupStyleBehavior), new UIPropertyMetadata(null, GroupStyleChanged));

        /// <summary>
        /// Inherits, so every DataGrid below the element that sets this list gets the same
        /// GroupStyle instances added to its own collection. WPF applies GroupStyle entries by
        /// grouping level: the first to top-level groups, the second to nested groups, and the last
        /// is reused for deeper levels. Order in the list therefore matters.
        /// </summary>
        public static readonly DependencyProperty GroupStylesProperty =
            DependencyProperty.RegisterAttached("GroupStyles", typeof(GroupStyles), typeof(DataGridGroupStyleBehavior), new FrameworkPropertyMetadata(new GroupStyles(), FrameworkPropertyMetadataOptions.Inherits, GroupStylesChanged));

        /// <summary>
        /// Identifies the IndicatorTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty IndicatorTemplateProperty =
            DependencyProperty.RegisterAttached("IndicatorTemplate", typeof(DataTemplate), typeof(DataGridGroupStyleBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// The three column templates and IndicatorTemplate only store inherited values. Group
        /// style templates can read them from any descendant through the attached getters. Nothing
        /// in this class reacts when they change.
        /// </summary>
        public static readonly DependencyProperty GroupColumn1TemplateProperty =
         DependencyProperty.RegisterAttached("GroupColumn1Template", typeof(DataTemplate), typeof(DataGridGroupStyleBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty GroupColumn2TemplateProperty =
             DependencyProperty.RegisterAttached("GroupColumn2Template", typeof(DataTemplate), typeof(DataGridGroupStyleBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty GroupColumn3TemplateProperty =
             DependencyProperty.RegisterAttached("GroupColumn3Template", typeof(DataTemplate), typeof(DataGridGroupStyleBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Gets the GroupStyle value of the specified dependency object.
        /// </summary>
        /// <param name="obj">The dependency object to get the value for.</param>
        /// <returns>The GroupStyle value for the dependency object.</returns>
        public static GroupStyle GetGroupStyle(DependencyObject obj)
        {
            return (GroupStyle)obj.GetValue(GroupStyleProperty);
        }

        /// <summary>
        /// Sets the GroupStyle value of the specified dependency object.
        /// </summary>
        /// <param name="obj">The dependency object to set the value for.</param>
        /// <param name="value">The value to set.</param>
        public static void SetGroupStyle(DependencyObject obj, GroupStyle value)
        {
            obj.SetValue(GroupStyleProperty, value);
        }

        /// <summary>
        /// Removes the previous value before adding the new one. This way reassigning the property
        /// replaces its style instead of piling up copies. Styles already in the DataGrid's
        /// GroupStyle collection from other sources stay, and the new one is appended after them. A
        /// null new value only removes.
        /// </summary>
        public static void GroupStyleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var dataGrid = sender as DataGrid;

            if (dataGrid == null)
            {
                return;
            }

            var oldGroupStyle = args.OldValue as GroupStyle;
            if (oldGroupStyle != null)
            {
                dataGrid.GroupStyle.Remove(oldGroupStyle);
            }

            var newGroupStyle = args.NewValue as GroupStyle;
            if (newGroupStyle != null)
            {
                dataGrid.GroupStyle.Add(newGroupStyle);
            }
        }

        /// <summary>
        /// Like GroupStyleChanged, but for a whole list. The callback only runs when a different
        /// GroupStyles instance is assigned. Adding to or removing from the current list in place
        /// is not seen, and the grid is not updated.
        /// </summary>
        private static void GroupStylesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid; 
            if (dataGrid == null)
            {
                return;
            }

            var groupStyles = e.OldValue as GroupStyles;
            if (groupStyles != null)
            {
                groupStyles.All(gs => dataGrid.GroupStyle.Remove(gs));
            }

            groupStyles = e.NewValue as GroupStyles;
            if (groupStyles != null)
            {
                // All is used only to visit each item; the lambda returns true so every style is
                // added, in list order.
                groupStyles.All(gs => { dataGrid.GroupStyle.Add(gs); return true; });
            }
        }


        /// <summary>
        /// Pass a new GroupStyles instance to change the grid's styles; see GroupStylesChanged.
        /// </summary>
        public static void SetGroupStyles(DependencyObject element, GroupStyles value)
        {
            element.SetValue(GroupStylesProperty, value);
        }

        public static GroupStyles GetGroupStyles(DependencyObject element)
        {
            return (GroupStyles)element.GetValue(GroupStylesProperty);
        }

        /// <summary>
        /// Sets the IndicatorTemplate value of the specified element.
        /// </summary>
        /// <param name="element">The element to set the value for.</param>
        /// <param name="value">The value to set.</param>
        public static void SetIndicatorTemplate(UIElement element, DataTemplate value)
        {
            element.SetValue(IndicatorTemplateProperty, value);
        }

        /// <summary>
        /// Gets the IndicatorTemplate value of the specified element.
        /// </summary>
        /// <param name="element">The element to get the value for.</param>
        /// <returns>The IndicatorTemplate value for the element.</returns>
        public static DataTemplate GetIndicatorTemplate(UIElement element)
        {
            // Returns the inherited value when none is set locally on the element.
            return (DataTemplate)element.GetValue(IndicatorTemplateProperty);
        }
        
        /// <summary>
        /// Sets the GroupColumn1Template value of the specified element.
        /// </summary>
        /// <param name="element">The element to set the value for.</param>
        /// <param name="value">The value to set.</param>
        public static void SetGroupColumn1Template(DependencyObject element, DataTemplate value)
        {
            element.SetValue(GroupColumn1TemplateProperty, value);
        }

        /// <summary>
        /// Gets the GroupColumn1Template value of the specified element.
        /// </summary>
        /// <param name="element">The element to get the value for.</param>
        /// <returns>The GroupColumn1Template value for the element.</returns>
        public static DataTemplate GetGroupColumn1Template(DependencyObject element)
        {
            return (DataTemplate)element.GetValue(GroupColumn1TemplateProperty);
        }

        /// <summary>
        /// Sets the GroupColumn2Template value of the specified element.
        /// </summary>
        /// <param name="element">The element to set the value for.</param>
        /// <param name="value">The value to set.</param>
        public static void SetGroupColumn2Template(DependencyObject element, DataTemplate value)
        {
            element.SetValue(GroupColumn2TemplateProperty, value);
        }

        /// <summary>
        /// Gets the GroupColumn2Template value of the specified element.
        /// </summary>
        /// <param name="element">The element to get the value for.</param>
        /// <returns>The GroupColumn2Template value for the element.</returns>
        public static DataTemplate GetGroupColumn2Template(DependencyObject element)
        {
            return (DataTemplate)element.GetValue(GroupColumn2TemplateProperty);
        }

        /// <summary>
        /// Sets the GroupColumn3Template value of the specified element.
        /// </summary>
        /// <param name="element">The element to set the value for.</param>
        /// <param name="value">The value to set.</param>
        public static void SetGroupColumn3Template(DependencyObject element, DataTemplate value)
        {
            element.SetValue(GroupColumn3TemplateProperty, value);
        }

        /// <summary>
        /// Gets the GroupColumn3Template value of the specified element.
        /// </summary>
        /// <param name="element">The element to get the value for.</param>
        /// <returns>The GroupColumn3Template value for the element.</returns>
        public static DataTemplate GetGroupColumn3Template(DependencyObject element)
        {
            return (DataTemplate)element.GetValue(GroupColumn3TemplateProperty);
        }
        #endregion
    }
}
