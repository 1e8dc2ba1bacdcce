/*
 * Code-behind for the editor of one processing section, whose DataContext is the section being
 * edited. It adds, deletes, clones and reorders the section's steps, and it reaches the parent
 * settings control's task to clone or shift whole sections, with at most four. Two popups share
 * state: ProgEditor opens next to the clicked button, and ExtEditorPopUp hosts a plugin editor for
 * a parameter. The plugin and its view are kept in _currentExtEditor so the value can be stored
 * back when the view is replaced or unloaded. Text editors swap their binding for a detached one
 * while focused and restore it on lost focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Tasks.Events;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Controls.Common;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    /// <summary>
    /// SectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class SectionControl : UserControl
    {
        /// <summary>
        /// The plugin that built the editor currently shown in ExtEditorPopUp, paired with that
        /// editor's view. Both are default (null) until the first external editor opens.
        /// </summary>
        private KeyValuePair<IExtEdit, FrameworkElement> _currentExtEditor;

        public SectionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A second click on the button the popup is already attached to detaches it.
        /// ProgPopUpClosed clears the target, so after the popup closes the next click on the same
        /// button opens it again.
        /// </summary>
        public void ProgButtonClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null)
                return;
            e.Handled = false;

            if (object.Equals(this.ProgEditor.PlacementTarget, sender))
            {
                this.ProgEditor.PlacementTarget = null;
            }
            else
            {
                // Setting null first makes the popup's bindings refresh even when the new
                // DataContext equals the old one.
                this.ProgEditor.DataContext = null;
                this.ProgEditor.DataContext = btn.DataContext;
                this.ProgEditor.PlacementTarget = (Button)sender;
                this.ProgEditor.IsOpen = true;
                this.ProgEditor.Focus();
            }
        }

        void AddItemClick(object sender, RoutedEventArgs e)
        {
            ProcessingItem item = (sender as MenuItem)?.DataContext as ProcessingItem;
            if (item == null)
                return;
            // CreateInstance is called on the menu's item, so each click adds a new step rather
            // than the menu's own object.
            this.Section?.Items.Add(item.CreateInstance());
        }

        void EventBorderLoaded(object sender, RoutedEventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
                return;
            // Removing the handler before adding it keeps one subscription per border when Loaded
            // fires again, for example after the border is re-templated.
            var desc = DependencyPropertyDescriptor.FromProperty(FrameworkElement.TagProperty, typeof(FrameworkElement));
            desc.RemoveValueChanged(border, BorderTagChanged);
            desc.AddValueChanged(border, BorderTagChanged);
        }

        void BorderTagChanged(object sender, EventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
                return;
            // Any change of the border's Tag scrolls that border into view.
            border.BringIntoView();
        }

        void DeleteItemExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (e.OriginalSource as FrameworkElement)?.DataContext as ProcessingItem;
            if (item == null)
                return;
            this.Section?.Items.Remove(item);
        }

        private void MoveDownExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // GetItem gives the step and its index. Removing and then reinserting at index+1 moves
            // it down one place. For example, index 1 in four steps leaves three, and inserting at
            // 2 puts the step third.
            var item = GetItem(e.OriginalSource);
            if (item == null)
                return;
            this.Section.Items.Remove(item.Value.Key);
            this.Section.Items.Insert(item.Value.Value + 1, item.Value.Key);
        }

        /// <summary>
        /// Returns null when the source is not a FrameworkElement or its DataContext is not a
        /// ProcessingItem. If the step is not in the section, the index is -1.
        /// </summary>
        KeyValuePair<ProcessingItem, int>? GetItem(object sender)
        {
            FrameworkElement source = sender as FrameworkElement;
            if (source == null)
                return null;
            var item = source.DataContext as ProcessingItem;
            if (item == null)
                return null;

            int index = this.Section.Items.IndexOf(item);
            return new KeyValuePair<ProcessingItem, int>(item, index);
        }

        private void MoveDownCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var item = GetItem(e.OriginalSource);
            if (item == null)
                return;
            // Enabled for every step except the last. With four steps, indexes 0 to 2 can move
            // down.
            e.CanExecute = item.Value.Value < this.Section.Items.Count - 1;
        }

        private void MoveUpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var item = GetItem(e.OriginalSource);
            if (item == null)
                return;
            this.Section.Items.Remove(item.Value.Key);
            this.Section.Items.Insert(item.Value.Value - 1, item.Value.Key);
        }

        private void MoveDownUpExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var item = GetItem(e.OriginalSource);
            if (item == null)
                return;
            // Paired with MoveUpExecuted; the first step, at index 0, cannot move up.
            e.CanExecute = item.Value.Value > 0;
        }

        /// <summary>
        /// Null when the DataContext is not a ProcessingSection.
        /// </summary>
        private ProcessingSection Section => this.DataContext as ProcessingSection;

        void TextBoxGotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;
            // The current text is captured before the binding is cleared, because clearing it
            // would reset Text.
            var val = textBox.Text;
            BindingBase binding = BindingOperations.GetBindingBase(textBox, TextBox.TextProperty);
            if (binding == null)
                return;
            // The original binding is parked in Tag so TextBoxLostFocus can put it back.
            textBox.Tag = binding;
            BindingOperations.ClearBinding(textBox, TextBox.TextProperty);
            // Binding to a property a plain object lacks detaches Text from the real source, so
            // typing does not reach the model while the box has focus.
            textBox.SetBinding(TextBox.TextProperty, new Binding("target") { Source = new object() });
            textBox.Text = val;
            textBox.SelectAll();
        }

        void TextBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;
            // The text typed while detached is read before the original binding is restored. It is
            // then written through the restored binding so the edit reaches the source.
            var val = textBox.Text;
            BindingBase storeBind = textBox.Tag as BindingBase;
            // If GotFocus found no binding, Tag holds none and nothing is restored.
            if (storeBind == null)
                return;
            textBox.SetBinding(TextBox.TextProperty, storeBind);
            textBox.Tag = null;
            textBox.Text = val;
        }

        void TextBoxPriviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            // Return moves focus away, which runs the lost-focus handler and commits the typed
            // value.
            FocusHelper.TakeFocus();
        }

        /// <summary>
        /// The same detach-while-focused scheme as TextBoxGotFocus, applied to the numeric Value
        /// property of a DoubleTextBox.
        /// </summary>
        void ConfigTextBoxGotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as DoubleTextBox;
            if (textBox == null)
                return;
            var val = textBox.Value;
            BindingBase storeBind = BindingOperations.GetBindingBase(textBox, DigitTextBox<double>.ValueProperty);
            if (storeBind == null)
                return;
            textBox.Tag = storeBind;
            BindingOperations.ClearBinding(textBox, DigitTextBox<double>.ValueProperty);
            textBox.SetBinding(DigitTextBox<double>.ValueProperty, new Binding("target") { Source = new object() });
            textBox.Value = val;
            textBox.SelectAll();
        }

        void ConfigTextBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as DoubleTextBox;
            if (textBox == null)
                return;
            // View2Value runs before Value is read, so the value taken here is the one present
            // after that call.
            textBox.View2Value();
            var val = textBox.Value;
            var storeBind = textBox.Tag as BindingBase;
            if (storeBind == null)
                return;
            textBox.SetBinding(DigitTextBox<double>.ValueProperty, storeBind);
            textBox.Tag = null;
            textBox.Value = val;
        }

        void DoubleTextBoxPriviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            FocusHelper.TakeFocus();
        }

        private void ExtEditorButtonClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
                return;

            var paramId = btn.DataContext as ParamId;
            if (paramId == null)
                return;

            // Clicking the button of the parameter already shown closes the editor by clearing its
            // context and target.
            if (ExtEditorPopUp.DataContext == btn.DataContext)
            {
                ExtEditorPopUp.DataContext = null;
                ExtEditorPopUp.PlacementTarget = null;
                return;
            }

            // The plugin is first looked up by "DeviceId_ParameterId", for example "A_B". If none
            // is found there, it is looked up by the parameter id alone.
            var key = $"{paramId.DeviceId}_{paramId.ParameterId}";

            ExtEditorPopUp.DataContext = paramId;
            ExtEditorPopUp.PlacementTarget = btn;
            var editPlugin = ExtEditPluginManager.Instance[key] ?? ExtEditPluginManager.Instance[paramId.ParameterId];
            var closablePlugin = editPlugin as ICloseableExtEdit;
            if (closablePlugin != null)
                closablePlugin.CloseAction = () => ExtEditorPopUp.IsOpen = false;
            var instrument = paramId.Param.Owner as IInstrument2;

            FrameworkElement editorView = null;

            if (editPlugin == null)
                editorView = new TextBlock() { Text = "No Plugin " + key };
            else
                editorView = editPlugin.GetEditor(paramId.Param, instrument == null ? string.Empty : instrument.Version) as FrameworkElement;

            if (editorView != null)
            {
                // Removing before adding keeps one Unloaded subscription when the plugin hands
                // back the same view again.
                editorView.Unloaded -= ExternalEditorControlUnloaded;
                editorView.Unloaded += ExternalEditorControlUnloaded;
            }

            var previousView = _currentExtEditor.Value;
            // When a different view that is still loaded is replaced, its Unloaded handler is
            // detached first. Its value is then stored here through its own plugin, because after
            // _currentExtEditor changes the handler would skip it.
            if (previousView != null && previousView != editorView && previousView.IsLoaded)
            {
                previousView.Unloaded -= ExternalEditorControlUnloaded;
                var previousParam = previousView.DataContext as Param;
                if (previousParam != null && _currentExtEditor.Key != null)
                    _currentExtEditor.Key.StoreParam(previousView, previousParam);
            }

            ExtEditorContentControl.Content = editorView;

            _currentExtEditor = new KeyValuePair<IExtEdit, FrameworkElement>(editPlugin, editorView);

            ExtEditorPopUp.IsOpen = true;
        }

        void ExternalEditorControlUnloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            element.Unloaded -= ExternalEditorControlUnloaded;
            // Only the view that is still current stores its value. Views replaced earlier were
            // stored when they were swapped out.
            if (!element.Equals(_currentExtEditor.Value))
                return;

            Param param = element.DataContext as Param;
            if (param == null)
                return;

            _currentExtEditor.Key.StoreParam(element, param);
        }

        private void ProgPopUpClosed(object sender, EventArgs e)
        {
            // Clearing the target and context lets ProgButtonClick treat the next click on the
            // same button as an open, not a toggle.
            Popup popup = (Popup)sender;
            popup.PlacementTarget = null;
            popup.DataContext = null;
        }

        private void ProgGripDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The popup grows by the drag delta but never below its minimum size. For example, a
            // width of 300 dragged by -250 gives 50, which is raised to a MinWidth of 200.
            var width = this.ProgEditor.Width + e.HorizontalChange;
            var height = this.ProgEditor.Height + e.VerticalChange;
            if (width < this.ProgEditor.MinWidth)
                width = this.ProgEditor.MinWidth;
            if (height < this.ProgEditor.MinHeight)
                height = this.ProgEditor.MinHeight;
            this.ProgEditor.Width = width;
            this.ProgEditor.Height = height;
        }

        private void ExtGripDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The same minimum-size clamp as ProgGripDragDelta, applied to the external editor
            // popup.
            var width = this.ExtEditorPopUp.Width + e.HorizontalChange;
            var height = this.ExtEditorPopUp.Height + e.VerticalChange;
            if (width < this.ExtEditorPopUp.MinWidth)
                width = this.ExtEditorPopUp.MinWidth;
            if (height < this.ExtEditorPopUp.MinHeight)
                height = this.ExtEditorPopUp.MinHeight;
            this.ExtEditorPopUp.Width = width;
            this.ExtEditorPopUp.Height = height;
        }

        private void PopupOpened(object sender, EventArgs e)
        {
        }

        private void VariableMenuOpened(object sender, RoutedEventArgs e)
        {
            if (!(sender is Menu))
                return;

            // Gathers the variables of every step in the section that exposes them, in step order.
            var vars = (this.DataContext as ProcessingSection).Items.OfType<IVariablesContainerProcessingItem>().SelectMany(i => i.GetVariables());
            var source = e.OriginalSource as MenuItem;
            if (source == null)
                return;
            // Static children are cleared first, because WPF refuses to set ItemsSource while
            // Items still holds directly added entries.
            if (source.Items.Count > 0 && source.ItemsSource == null)
                source.Items.Clear();
            source.ItemsSource = vars;
            source.DisplayMemberPath = nameof(ProcessingVariable.Description);
        }

        private void VariableClick(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as MenuItem;
            if (item == null)
                return;
            // The step receiving the choice is carried in the menu item's Tag. The clicked entry's
            // DataContext is the chosen variable.
            var process = item.Tag as GetParamValueProcessingItem;
            if (process == null)
                return;
            process.VariableId = (item.DataContext as ProcessingVariable).Id;
        }

        void CloneItemCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var cloentItem = this.GetItem(e.OriginalSource);
            if (cloentItem == null)
                return;
            // Serializing and deserializing makes an independent copy of the step. The copy is
            // inserted directly after the original.
            var newItem = Serializer.DeserializeFromString<ProcessingItem>(Serializer.SerializeToStrig(cloentItem.Value.Key));
            this.Section.Items.Insert(cloentItem.Value.Value + 1, newItem);
        }

        void CloneSectionCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var btn = e.OriginalSource as Button;
            if (btn == null)
                return;

            ProcessingSection section = btn.DataContext as ProcessingSection;
            TestVacuumTask task = GetTask();

            // The task holds at most four sections; cloning does nothing once four exist. The
            // clone is a serialized copy added at the end.
            if (task.ProcessingManager.Sections.Count >= 4)
                return;
            task.ProcessingManager.Sections.Add(Serializer.DeserializeFromString<ProcessingSection>(Serializer.SerializeToStrig(section)));
        }

        private TestVacuumTask GetTask()
        {
            // Assumes the control sits inside a TestVacuumSettingsControl whose DataContext is the
            // task.
            var setting = this.GetVisualParent<TestVacuumSettingsControl>();
            var task = setting.DataContext as TestVacuumTask;
            return task;
        }

        void MoveRightCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var btn = e.OriginalSource as Button;
            if (btn == null)
                return;

            ProcessingSection section = btn.DataContext as ProcessingSection;
            TestVacuumTask task = GetTask();
            var index = task.ProcessingManager.Sections.IndexOf(section);
            // A section moves right only when it is not last and its index is below 3, matching
            // the four-section limit.
            if (index >= 3 || index >= task.ProcessingManager.Sections.Count - 1)
                return;
            task.ProcessingManager.Sections.Remove(section);
            task.ProcessingManager.Sections.Insert(index + 1, section);
        }

        void MoveLeftCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var btn = e.OriginalSource as Button;
            if (btn == null)
                return;

            ProcessingSection section = btn.DataContext as ProcessingSection;
            TestVacuumTask task = GetTask();
            var index = task.ProcessingManager.Sections.IndexOf(section);
            // The first section, or one not found (-1), does not move left.
            if (index <= 0)
                return;
            task.ProcessingManager.Sections.Remove(section);
            task.ProcessingManager.Sections.Insert(index - 1, section);
        }
    }
}
