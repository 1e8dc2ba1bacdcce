/*
 * Code-behind for a WPF grid of Param rows that manages two popups and in-place text editing. It
 * exposes dependency properties for each column's width and visibility, and forwards filtering and
 * refresh to the inner GrdParams grid. A program button toggles the ProgEditor popup. An
 * external-editor button loads a plugin editor into ExtEditorPopUp, and the edited values are
 * written back through the plugin's StoreParam when that editor unloads or is replaced. While a
 * text box has focus, its binding is swapped out and then restored on lost focus. The file also
 * defines three small converters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Controls.Common;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.Behaviors;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Controls {
    public partial class PanelDataGrid {
        public PanelDataGrid() {
            InitializeComponent();
        }

        private readonly IValueConverter _quotesReplaceConverter = new ReplaceConverter { ReplaceString = "'" };
        private KeyValuePair<IExtEdit, FrameworkElement> _currentExtEditor;
        /// <summary>
        /// The default DataTemplate is created once when the property is registered, so every
        /// instance that leaves HeaderControlTemplate unset shares that same template object.
        /// </summary>
        public static readonly DependencyProperty HeaderControlTemplateProperty = DependencyProperty.Register("HeaderControlTemplate", typeof(DataTemplate), typeof(PanelDataGrid), new PropertyMetadata(new DataTemplate()));
        public static readonly DependencyProperty HideGroupParamsProperty = DependencyProperty.Register("HideGroupParams", typeof(bool), typeof(PanelDataGrid), new PropertyMetadata(true));

        public event SelectionChangedEventHandler SelectionChanged;

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(PanelDataGrid));
        public DataTemplate HeaderControlTemplate {
            get {
                return (DataTemplate)GetValue(HeaderControlTemplateProperty);
            }
            set {
                SetValue(HeaderControlTemplateProperty, value);
            }
        }

        public bool HideGroupParams {
            get {
                return (bool)GetValue(HideGroupParamsProperty);
            }
            set {
                SetValue(HideGroupParamsProperty, value);
            }
        }

        public object SelectedItem {
            get {
                return GetValue(SelectedItemProperty);
            }
            set {
                SetValue(SelectedItemProperty, value);
            }
        }

        #region filtering

        /// <summary>
        /// Handlers are attached to GrdParams.Filter and not stored here, so adding and removing go
        /// straight to the inner grid's filtering.
        /// </summary>
        public event Predicate<object> Filter {
            add { GrdParams.Filter += value; }
            remove { GrdParams.Filter -= value; }
        }

        #endregion

        #region columns dependencyes

        /// <summary>
        /// BindsTwoWayByDefault makes bindings to this width two-way unless the binding says
        /// otherwise, so a width changed through the control flows back to the bound source. The
        /// default is 300.
        /// </summary>
        public static DependencyProperty ColumnParamWidthProperty = DependencyProperty.Register("ColumnParamWidth", typeof(DataGridLength), typeof(PanelDataGrid), new FrameworkPropertyMetadata(new DataGridLength(300), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public DataGridLength ColumnParamWidth {
            get { return (DataGridLength)GetValue(ColumnParamWidthProperty); }
            set { SetValue(ColumnParamWidthProperty, value); }
        }

        public static readonly DependencyProperty GroupBehaviorProperty = DependencyProperty.Register("GroupBehavior", typeof(ExpanderBehavior), typeof(PanelDataGrid), new PropertyMetadata(ExpanderBehavior.OnlyOneExpanded));
        public ExpanderBehavior GroupBehavior {
            get {
                return (ExpanderBehavior)GetValue(GroupBehaviorProperty);
            }
            set {
                SetValue(GroupBehaviorProperty, value);
            }
        }

        public static readonly DependencyProperty ColumnParamVisibilityProperty = DependencyProperty.Register(
           "ColumnParamVisibility", typeof(Visibility), typeof(PanelDataGrid),
           new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility ColumnParamVisibility {
            get { return (Visibility)GetValue(ColumnParamVisibilityProperty); }
            set { SetValue(ColumnParamVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ColumnSampleWidthProperty = DependencyProperty.Register("ColumnSampleWidth", typeof(DataGridLength), typeof(PanelDataGrid), new FrameworkPropertyMetadata(new DataGridLength(100), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DataGridLength ColumnSampleWidth {
            get { return (DataGridLength)GetValue(ColumnSampleWidthProperty); }
            set { SetValue(ColumnSampleWidthProperty, value); }
        }

        public static readonly DependencyProperty ColumnSampleVisibilityProperty = DependencyProperty.Register(
           "ColumnSampleVisibility", typeof(Visibility), typeof(PanelDataGrid),
           new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility ColumnSampleVisibility {
            get { return (Visibility)GetValue(ColumnSampleVisibilityProperty); }
            set { SetValue(ColumnSampleVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ColumnCommentVisibilityProperty = DependencyProperty.Register("ColumnCommentVisibility", typeof(Visibility), typeof(PanelDataGrid), new PropertyMetadata(Visibility.Collapsed));

        public Visibility ColumnCommentVisibility {
            get { return (Visibility)GetValue(ColumnCommentVisibilityProperty); }
            set { SetValue(ColumnCommentVisibilityProperty, value); }
        }

        /// <summary>
        /// Unlike the other width properties, this one uses plain PropertyMetadata, so bindings to
        /// it are not two-way by default.
        /// </summary>
        public static readonly DependencyProperty ColumnCommentWidthProperty = DependencyProperty.Register("ColumnCommentWidth", typeof(DataGridLength), typeof(PanelDataGrid), new PropertyMetadata(new DataGridLength()));

        public DataGridLength ColumnCommentWidth {
            get { return (DataGridLength)GetValue(ColumnCommentWidthProperty); }
            set { SetValue(ColumnCommentWidthProperty, value); }
        }

        public static readonly DependencyProperty ColumnTargetWidthProperty = DependencyProperty.Register("ColumnTargetWidth",
            typeof(DataGridLength), typeof(PanelDataGrid),
            new FrameworkPropertyMetadata(new DataGridLength(100),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public DataGridLength ColumnTargetWidth {
            get { return (DataGridLength)GetValue(ColumnTargetWidthProperty); }
            set { SetValue(ColumnTargetWidthProperty, value); }
        }

        public static readonly DependencyProperty ColumnTargetVisibilityProperty = DependencyProperty.Register(
           "ColumnTargetVisibility", typeof(Visibility), typeof(PanelDataGrid),
           new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility ColumnTargetVisibility {
            get { return (Visibility)GetValue(ColumnTargetVisibilityProperty); }
            set { SetValue(ColumnTargetVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ColumnUnitWidthProperty = DependencyProperty.Register("ColumnUnitWidth",
           typeof(DataGridLength), typeof(PanelDataGrid),
           new FrameworkPropertyMetadata(new DataGridLength(300),
               FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DataGridLength ColumnUnitWidth {
            get { return (DataGridLength)GetValue(ColumnUnitWidthProperty); }
            set { SetValue(ColumnUnitWidthProperty, value); }
        }

        public static readonly DependencyProperty ColumnParamIdVisibilityProperty =
            DependencyProperty.Register("ColumnParamIdVisibility", typeof(Visibility), typeof(PanelDataGrid),
                new FrameworkPropertyMetadata(Visibility.Collapsed));

        public Visibility ColumnParamIdVisibility {
            get { return (Visibility)GetValue(ColumnParamIdVisibilityProperty); }
            set { SetValue(ColumnParamIdVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ColumnModeWidthProperty = DependencyProperty.Register("ColumnModeWidth",
          typeof(DataGridLength), typeof(PanelDataGrid),
          new FrameworkPropertyMetadata(new DataGridLength(100),
              FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public DataGridLength ColumnModeWidth {
            get { return (DataGridLength)GetValue(ColumnModeWidthProperty); }
            set { SetValue(ColumnModeWidthProperty, value); }
        }

        public static readonly DependencyProperty ColumnModeVisibilityProperty = DependencyProperty.Register(
          "ColumnModeVisibility", typeof(Visibility), typeof(PanelDataGrid),
          new PropertyMetadata(Visibility.Visible));

        public Visibility ColumnModeVisibility {
            get { return (Visibility)GetValue(ColumnModeVisibilityProperty); }
            set { SetValue(ColumnModeVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ColumnConfigWidthProperty = DependencyProperty.Register("ColumnConfigWidth",
           typeof(DataGridLength), typeof(PanelDataGrid),
           new FrameworkPropertyMetadata(new DataGridLength(100),
               FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public DataGridLength ColumnConfigWidth {
            get { return (DataGridLength)GetValue(ColumnConfigWidthProperty); }
            set { SetValue(ColumnConfigWidthProperty, value); }
        }

        public static readonly DependencyProperty ColumnConfigVisibilityProperty = DependencyProperty.Register(
          "ColumnConfigVisibility", typeof(Visibility), typeof(PanelDataGrid),
          new PropertyMetadata(Visibility.Visible));

        public Visibility ColumnConfigVisibility {
            get { return (Visibility)GetValue(ColumnConfigVisibilityProperty); }
            set { SetValue(ColumnConfigVisibilityProperty, value); }
        }

        #endregion

        /// <summary>
        /// Toggles the ProgEditor popup for the clicked button. A second click on the button that
        /// is already the popup's PlacementTarget only clears that target and returns.
        /// </summary>
        public void ProgButtonClick(object sender, RoutedEventArgs e) {
            var button = sender as Button;
            if(button == null)
                return;
            // Leaves the click unhandled so it keeps routing to other handlers.
            e.Handled = false;
            // This toggle check depends on PlacementTarget. Once ProgPopUpClosed has cleared it,
            // the next click on the same button fails the match and opens the popup again.
            if(Equals(ProgEditor.PlacementTarget, sender)) {
                ProgEditor.PlacementTarget = null;
                return;
            }
            // Setting DataContext to null first makes the assignment below a real change even when
            // the same row is clicked again, so bindings inside the popup are re-evaluated.
            ProgEditor.DataContext = null;
            ProgEditor.DataContext = button.DataContext;
            ProgEditor.PlacementTarget = (Button)sender;
            ProgEditor.IsOpen = true;
            ProgEditor.Focus();
        }

        private void PopupOpened(object sender, EventArgs eventArgs) {
        }

        /// <summary>
        /// The focus step is queued on the Dispatcher so it runs after the current work. It then
        /// gives keyboard focus to the first DoubleTextBox found under the popup's child, and does
        /// nothing if there is no child or no such box.
        /// </summary>
        private void ActivatePopUpEditor(Popup popup) {
            Dispatcher.BeginInvoke((Action)(() => {
                var element = popup.Child as FrameworkElement;
                if(element == null)
                    return;
                var activeElement = VisualTreeHelperExtension.GetVisualChild<DoubleTextBox>(element);
                if(activeElement == null)
                    return;
                Keyboard.Focus(activeElement);
            }));
        }

        /// <summary>
        /// Opens ExtEditorPopUp with a plugin editor for the button's Param. Clicking again for the
        /// Param already shown clears the popup's DataContext and target instead.
        /// </summary>
        private void ExtEditorButtonClick(object sender, RoutedEventArgs e) {
            var button = sender as Button;
            if(button == null)
                return;
            var param = button.DataContext as Param;
            if(param == null)
                return;
            if(ExtEditorPopUp.DataContext == button.DataContext) {
                ExtEditorPopUp.DataContext = null;
                ExtEditorPopUp.PlacementTarget = null;
                return;
            }
            // Builds the lookup key from the device id and param id joined by an underscore. For
            // example, DeviceId 12 and ParamId 7 give "12_7".
            var key = string.Format("{0}_{1}", param.Id.DeviceId, param.Id.ParamId);
            ExtEditorPopUp.DataContext = param;
            ExtEditorPopUp.PlacementTarget = button;
            // A plugin registered for the device-specific key wins. Otherwise the lookup falls
            // back to one registered under the ParamId alone, and the result is null if neither
            // exists.
            var extEdit = ExtEditPluginManager.Instance[key] ?? ExtEditPluginManager.Instance[param.Id.ParamId];
            var extCloseable = extEdit as ICloseableExtEdit;
            if(extCloseable != null) {
                // Closeable editors get an action that closes the popup, so the editor can dismiss
                // itself.
                extCloseable.CloseAction = () => {
                                               ExtEditorPopUp.IsOpen = false;
                                           };
            }
            var owner = param.Owner as IInstrument2;
            // With no plugin, a TextBlock shows the resource message formatted with the key.
            // Otherwise the editor is built for the Param and the owner's Version, or an empty
            // string when the owner is not an IInstrument2. If GetEditor returns something that is
            // not a FrameworkElement, element is null.
            var element = (extEdit == null)
                              ? new TextBlock { Text = String.Format(Properties.Resources.PanelDataGrid_WhereIsPluginEditor, key) }
                              : extEdit.GetEditor(param, (owner == null) ? string.Empty : owner.Version) as FrameworkElement;
            if(element != null) {
                // Removing the handler before adding it keeps exactly one subscription when the
                // plugin returns the same element it returned before.
                element.Unloaded -= ExternalEditorControlUnloaded;
                element.Unloaded += ExternalEditorControlUnloaded;
            }
            // An editor still loaded unloads only after it is replaced, so it stores its param here.
            var previous = _currentExtEditor.Value;
            if(previous != null && previous != element && previous.IsLoaded) {
                // The handler is detached first, so the later unload of this replaced editor does
                // not try to store again. The store here uses the previous plugin, which is still
                // held in _currentExtEditor.Key.
                previous.Unloaded -= ExternalEditorControlUnloaded;
                var previousParam = previous.DataContext as Param;
                if(previousParam != null && _currentExtEditor.Key != null)
                    _currentExtEditor.Key.StoreParam(previous, previousParam);
            }
            ExtEditorContentControl.Content = element;
            // The key and value are recorded together, so ExternalEditorControlUnloaded can tell
            // the current editor from stale ones and knows which plugin stores its values.
            _currentExtEditor = new KeyValuePair<IExtEdit, FrameworkElement>(extEdit, element);
            ExtEditorPopUp.IsOpen = true;
        }

        /// <summary>
        /// Runs once per subscription because it unsubscribes itself. Values are stored only when
        /// the unloading element is still the current editor and its DataContext is a Param.
        /// </summary>
        private void ExternalEditorControlUnloaded(object sender, RoutedEventArgs e) {
            var element = sender as FrameworkElement;
            if(element == null)
                return;
            element.Unloaded -= ExternalEditorControlUnloaded;
            if(!element.Equals(_currentExtEditor.Value))
                return;
            var param = element.DataContext as Param;
            if(param == null)
                return;
            _currentExtEditor.Key.StoreParam(element, param);
        }

        /// <summary>
        /// Clearing PlacementTarget and DataContext on close resets the toggle state used by
        /// ProgButtonClick and ExtEditorButtonClick. It also drops the reference to the row.
        /// </summary>
        private void ProgPopUpClosed(object sender, EventArgs e) {
            ((Popup)sender).PlacementTarget = null;
            ((Popup)sender).DataContext = null;
        }

        /// <summary>
        /// Resizes ProgEditor by the grip's drag and clamps each side at its minimum. For example,
        /// Width 300 with a HorizontalChange of -250 and MinWidth 100 gives 50, which is raised to
        /// 100. If Width or Height is unset (NaN), the sum stays NaN and the comparison does not
        /// catch it.
        /// </summary>
        private void ProgGripDragDelta(object sender, DragDeltaEventArgs e) {
            double xchange = ProgEditor.Width + e.HorizontalChange;
            double ychange = ProgEditor.Height + e.VerticalChange;

            if((xchange) < ProgEditor.MinWidth) {
                xchange = ProgEditor.MinWidth;
            }
            if((ychange) < ProgEditor.MinHeight) {
                ychange = ProgEditor.MinHeight;
            }
            ProgEditor.Width = xchange;
            ProgEditor.Height = ychange;
        }

        /// <summary>
        /// Applies the same clamped resize as ProgGripDragDelta to ExtEditorPopUp.
        /// </summary>
        private void ExtGripDragDelta(object sender, DragDeltaEventArgs e) {
            double xchange = ExtEditorPopUp.Width + e.HorizontalChange;
            double ychange = ExtEditorPopUp.Height + e.VerticalChange;

            if((xchange) < ExtEditorPopUp.MinWidth) {
                xchange = ExtEditorPopUp.MinWidth;
            }
            if((ychange) < ExtEditorPopUp.MinHeight) {
                ychange = ExtEditorPopUp.MinHeight;
            }
            ExtEditorPopUp.Width = xchange;
            ExtEditorPopUp.Height = ychange;
        }

        /// <summary>
        /// The first added item becomes SelectedItem. A change that only removes items leaves
        /// SelectedItem at its previous value. The event is re-raised either way.
        /// </summary>
        private void GridSelectionChanged(object sender, SelectionChangedEventArgs e) {
            var addedItems = e.AddedItems.OfType<object>().ToArray();
            if(addedItems.Any())
                SelectedItem = addedItems[0];
            OnSelectionChanged(e);
        }

        /// <summary>
        /// Subscribers receive this control as the sender, not the inner grid.
        /// </summary>
        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e) {
            if(SelectionChanged != null)
                SelectionChanged(this, e);
        }

        private void ControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
        }

        private void CloseExtEditor() {
            ExtEditorPopUp.IsOpen = false;
        }

        public void Refresh() {
            GrdParams.Refresh();
        }

        /// <summary>
        /// Stores the text box's current binding in Tag and replaces it with a binding to a new
        /// plain object, which detaches the box from its source while it has focus. The value read
        /// before the swap is written back so the displayed number does not change, and the text is
        /// selected for overwrite. If the box has no binding, nothing is swapped.
        /// </summary>
        private void ConfigTextBoxGotFocus(object sender, KeyboardFocusChangedEventArgs e) {
            var textBox = sender as DoubleTextBox;
            if(textBox == null)
                return;
            var value = textBox.Value;
            BindingBase binding = BindingOperations.GetBindingBase(textBox, DoubleTextBox.ValueProperty);
            if(binding == null)
                return;

            textBox.Tag = binding;
            BindingOperations.ClearBinding(textBox, DoubleTextBox.ValueProperty);
            textBox.SetBinding(DoubleTextBox.ValueProperty, new Binding("target") { Source = new object() });
            textBox.Value = value;
            textBox.SelectAll();
        }

        private void ConfigTextBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e) {
            var textBox = sender as DoubleTextBox;
            if(textBox == null)
                return;
            // View2Value runs before Value is read, so the value written back after restoring the
            // binding is whatever that call leaves in Value.
            textBox.View2Value();
            var value = textBox.Value;
            // Only a BindingBase left in Tag by ConfigTextBoxGotFocus is restored. The value is
            // assigned after the original binding is back, so it is handled by that binding.
            BindingBase binding = textBox.Tag as BindingBase;
            if(binding == null)
                return;
            textBox.SetBinding(DoubleTextBox.ValueProperty, binding);
            textBox.Tag = null;
            textBox.Value = value;
        }

        /// <summary>
        /// Enter moves focus away through FocusHelper.TakeFocus, which raises lost focus and with
        /// it the binding restore above.
        /// </summary>
        private void DoubleTextBoxPriviewKeyDown(object sender, KeyEventArgs e) {
            if(e.Key != Key.Return)
                return;
            FocusHelper.TakeFocus();
        }


        /// <summary>
        /// Uses the same binding swap as ConfigTextBoxGotFocus, on TextBox.Text. The saved binding
        /// again lives in Tag until lost focus.
        /// </summary>
        private void TextBoxGotFocus(object sender, KeyboardFocusChangedEventArgs e) {
            var textBox = sender as TextBox;
            if(textBox == null)
                return;
            var value = textBox.Text;
            BindingBase binding = BindingOperations.GetBindingBase(textBox, TextBox.TextProperty);
            if(binding == null)
                return;

            textBox.Tag = binding;
            BindingOperations.ClearBinding(textBox, TextBox.TextProperty);
            textBox.SetBinding(TextBox.TextProperty, new Binding("target") { Source = new object() });
            textBox.Text = value;
            textBox.SelectAll();
        }

        /// <summary>
        /// Puts the saved binding back and reassigns the typed text under it. There is no
        /// View2Value step here because Text is read directly.
        /// </summary>
        private void TextBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e) {
            var textBox = sender as TextBox;
            if(textBox == null)
                return;
            var value = textBox.Text;
            BindingBase binding = textBox.Tag as BindingBase;
            if(binding == null)
                return;
            textBox.SetBinding(TextBox.TextProperty, binding);
            textBox.Tag = null;
            textBox.Text = value;
        }

        private void TextBoxPriviewKeyDown(object sender, KeyEventArgs e) {
            if(e.Key != Key.Return)
                return;
            FocusHelper.TakeFocus();
        }
    }

    /// <summary>
    /// Produces a grouping key by appending DeviceNumber to DeviceId with no separator. For
    /// example, DeviceId 4 and DeviceNumber 2 give "42". Anything other than a Param yields
    /// Binding.DoNothing.
    /// </summary>
    internal class GroupConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter,
   CultureInfo culture) {
            var param = value as Param;
            if(param == null)
                return Binding.DoNothing;
            return param.Id.DeviceId + param.Id.DeviceNumber.ToString();
        }

        public object ConvertBack(object value, Type targetType,
   object parameter, CultureInfo culture) {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Any IEnumerable, strings included, converts to null. Other values go through
    /// Convert.ToInt32, which turns null into 0 and rounds a double such as 2.5 to the even 2.
    /// </summary>
    internal class ToIntConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter,
CultureInfo culture) {
            if(value is System.Collections.IEnumerable)
                return null;
            return System.Convert.ToInt32(value);
        }
        public object ConvertBack(object value, Type targetType,
object parameter, CultureInfo culture) {
            // Converts back to whatever type the target asks for. Values that cannot change to
            // that type throw.
            return System.Convert.ChangeType(value, targetType);
        }
    }

    /// <summary>
    /// Returns true only when Reference is set and Hardware is not. For example, Reference alone
    /// gives true, while Reference with Hardware gives false. The unboxing cast throws for a null
    /// or non-ParamCategory value.
    /// </summary>
    internal class ParamCategoryConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter,
CultureInfo culture) {
            var category = (ParamCategory)value;
            return category.HasFlag(ParamCategory.Reference) && !category.HasFlag(ParamCategory.Hardware);
        }

        public object ConvertBack(object value, Type targetType,
object parameter, CultureInfo culture) {
            return Binding.DoNothing;
        }
    }
}
