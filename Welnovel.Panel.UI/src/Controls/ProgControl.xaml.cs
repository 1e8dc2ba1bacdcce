/*
 * Hosts a popup editor for program parameters. Blowing, Prelaunch, AnalysisTime and ElapsedTime
 * are exposed as dependency properties, fed by multi-bindings built in code against the
 * DataContext and ProfileManager.Instance. Clicking a button whose DataContext is a Param anchors
 * the popup on that button and swaps in an editor, either one from an ExtEditPluginManager plugin
 * or a NewProgParamsEditor. Each editor's Unloaded handler stores its edits back into the Param
 * through its plugin, and the control moves that hook from the old editor to the new one. A grip
 * resizes the editor, clamped to its minimum size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common.UserControls;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Interaction logic for ProgControl.xaml
    /// </summary>
    public partial class ProgControl
    {
        #region Dependent properties

        /// <summary>
        /// BindsTwoWayByDefault makes the multi-binding in SetBindings, which leaves Mode unset,
        /// two-way for this property; the same holds for Blowing and AnalysisTime.
        /// </summary>
        public static readonly DependencyProperty PrelaunchProperty =
            DependencyProperty.Register("Prelaunch", typeof (bool?), typeof (ProgControl),
                                        new FrameworkPropertyMetadata(null,
                                                                      FrameworkPropertyMetadataOptions.AffectsRender |
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault));

        public static readonly DependencyProperty BlowingProperty =
            DependencyProperty.Register("Blowing", typeof (bool?), typeof (ProgControl),
                                        new FrameworkPropertyMetadata(null,
                                                                      FrameworkPropertyMetadataOptions.AffectsRender |
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault));

        public static readonly DependencyProperty AnalysisTimeProperty =
            DependencyProperty.Register("AnalysisTime", typeof (double), typeof (ProgControl),
                                        new FrameworkPropertyMetadata(0.0,
                                                                      FrameworkPropertyMetadataOptions.AffectsRender |
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault));

        /// <summary>
        /// Lacks BindsTwoWayByDefault, so its code-built binding only flows from the measured
        /// values into the control.
        /// </summary>
        public static readonly DependencyProperty ElapsedTimeProperty =
            DependencyProperty.Register("ElapsedTime", typeof (double), typeof (ProgControl),
                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty GraphicControlProperty =
            DependencyProperty.Register("GraphicControl", typeof (UIElement), typeof (ProgControl),
                                        new PropertyMetadata(null));

        #endregion

        public ProgControl()
        {
            InitializeComponent();
            SetBindings();
        }

        private void SetBindings()
        {
            // Each converter here receives this control as its parameter. Paths without a Source
            // resolve against the control's DataContext, while the device paths read the active
            // profile's state from ProfileManager.Instance.
            var multiBinding = new MultiBinding {ConverterParameter = this, Converter = new BlowingConverter()};
            multiBinding.Bindings.Add(new Binding("Tag[Channel].Assigned"));
            multiBinding.Bindings.Add(new Binding("ActiveProfile.State.GcDevices[H,1][Blowing].Assigned") {Source = ProfileManager.Instance});
            multiBinding.Bindings.Add(new Binding("ActiveProfile.State.GcDevices[H,2][Blowing].Assigned") { Source = ProfileManager.Instance });

            var multiPrelaunchBinding = new MultiBinding {ConverterParameter = this, Converter = new PrelaunchConverter()};
            multiPrelaunchBinding.Bindings.Add(new Binding("Tag[Prelnch].Assigned"));
            multiPrelaunchBinding.Bindings.Add(new Binding("Tag[Prelaunch].Assigned"));
            // A path-less OneWay binding passes the DataContext object itself, alongside its
            // Assigned value in the next binding.
            multiPrelaunchBinding.Bindings.Add(new Binding {Mode = BindingMode.OneWay});
            multiPrelaunchBinding.Bindings.Add(new Binding("Assigned"));

            var RTmultiBinding = new MultiBinding { ConverterParameter = this, Converter = new AnalysisTimeConverter() };
            RTmultiBinding.Bindings.Add(new Binding("Tag[Channel].Assigned"));
            RTmultiBinding.Bindings.Add(new Binding("ActiveProfile.State.GcDevices[H,1][AnalysisTime].Assigned") { Source = ProfileManager.Instance });
            RTmultiBinding.Bindings.Add(new Binding("ActiveProfile.State.GcDevices[H,2][AnalysisTime].Assigned") { Source = ProfileManager.Instance });

            // No ConverterParameter is given here, and both inputs are measured values from the
            // same device entry.
            var MTmultiBinding = new MultiBinding { Converter = new ElapsedTimeConverter() };
            MTmultiBinding.Bindings.Add(new Binding("ActiveProfile.State.GcDevices[H,1][CST].Measured") { Source = ProfileManager.Instance });
            MTmultiBinding.Bindings.Add(new Binding("ActiveProfile.State.GcDevices[H,1][Stage].Measured") { Source = ProfileManager.Instance });

            SetBinding(BlowingProperty, multiBinding);
            SetBinding(PrelaunchProperty, multiPrelaunchBinding);
            SetBinding(AnalysisTimeProperty, RTmultiBinding);
            SetBinding(ElapsedTimeProperty, MTmultiBinding);
        }

        public bool? Prelaunch
        {
            get { return (bool?) GetValue(PrelaunchProperty); }
            set { SetValue(PrelaunchProperty, value); }
        }

        public bool? Blowing
        {
            get { return (bool?) GetValue(BlowingProperty); }
            set { SetValue(BlowingProperty, value); }
        }


        public double AnalysisTime
        {
            get { return (double) GetValue(AnalysisTimeProperty); }
            set { SetValue(AnalysisTimeProperty, value); }
        }

        public double ElapsedTime
        {
            get { return (double) GetValue(ElapsedTimeProperty); }
            set { SetValue(ElapsedTimeProperty, value); }
        }

        public UIElement GraphicControl
        {
            get { return (UIElement) GetValue(GraphicControlProperty); }
            set { SetValue(GraphicControlProperty, value); }
        }

        /// <summary>
        /// Clearing the target means the toggle test in ProgButtonClick matches only while the
        /// popup is still anchored. After a close, the next click on the same button therefore
        /// opens the editor again instead of only clearing the target.
        /// </summary>
        private void ProgPopUpClosed(object sender, EventArgs e)
        {
            ((Popup) sender).PlacementTarget = null;
        }

        /// <summary>
        /// Adds the drag offsets to the editor's size and clamps the result to its minimums. With a
        /// 300 wide editor, MinWidth 200 and a -150 drag, the width becomes 200 rather than 150. No
        /// upper bound is applied.
        /// </summary>
        private void ProgGripDragDelta(object sender, DragDeltaEventArgs e)
        {
            var width = ProgEditor.Width + e.HorizontalChange;
            var height = ProgEditor.Height + e.VerticalChange;

            if (width < ProgEditor.MinWidth)
                width = ProgEditor.MinWidth;
            if (height < ProgEditor.MinHeight)
                height = ProgEditor.MinHeight;

            ProgEditor.Width = width;
            ProgEditor.Height = height;
        }

        private void ProgButtonClick(object sender, RoutedEventArgs e)
        {
            var control = sender as Button;
            if (control == null) return;
            var param = control.DataContext as Param;
            if (param == null) return;

            // Leaves the click unhandled so it keeps routing to outer handlers.
            e.Handled = false;
            // A click on the button the popup is already anchored to only drops the anchor and
            // returns, without swapping the editor or touching IsOpen.
            if (Equals(ProgEditor.PlacementTarget, sender))
            {
                ProgEditor.PlacementTarget = null;
                return;
            }

            // Clearing first forces a DataContext change even when the same Param is assigned
            // again, so bindings inside the popup re-evaluate.
            ProgEditor.DataContext = null;
            ProgEditor.DataContext = control.DataContext;
            ProgEditor.PlacementTarget = (Button) sender;

            // Detach from the old editor before replacing it, so its Unloaded handler does not
            // stay hooked; one still loaded stores its edits first.
            var previous = EditorContentHost.Content as FrameworkElement;
            // Null args are enough because EditorUnloaded reads only the sender. It also unhooks
            // itself, so UnsubscribeControl finds nothing left on a loaded editor.
            if (previous != null && previous.IsLoaded) EditorUnloaded(previous, null);
            UnsubscribeControl(previous);
            // The new editor is hooked right after it becomes the content, so its later unload
            // stores its edits.
            EditorContentHost.Content = SelectEditor(param);
            SubscribeControl(EditorContentHost.Content);

            ProgEditor.IsOpen = true;
        }

        /// <summary>
        /// Removing before adding keeps the handler attached exactly once, even if the same editor
        /// is subscribed again.
        /// </summary>
        private void SubscribeControl(object source)
        {
            var control = source as FrameworkElement;
            if (control == null) return;
            control.Unloaded -= EditorUnloaded;
            control.Unloaded += EditorUnloaded;
        }

        private void UnsubscribeControl(object source)
        {
            var control = source as FrameworkElement;
            if (control == null) return;
            control.Unloaded -= EditorUnloaded;
        }

        /// <summary>
        /// Runs once per subscription because it unhooks itself first. The plugin is looked up
        /// again from the Param by the same id as in SelectEditor; when no plugin is found, nothing
        /// is stored.
        /// </summary>
        private void EditorUnloaded(object sender, RoutedEventArgs e)
        {
            var control = sender as FrameworkElement;
            if (control == null) return;
            control.Unloaded -= EditorUnloaded;

            var param = control.DataContext as Param;
            if (param == null) return;

            var editor = ExtEditPluginManager.Instance[
                ExtEditPluginManager.GetPluginId(param)];
            if (editor == null) return;

            editor.StoreParam(control, param);
        }

        private object SelectEditor(Param param)
        {
            // Owners that are not IInstrument2 give the plugin an empty version string.
            var maintained = param.Owner as IInstrument2;
            var pluginId = ExtEditPluginManager.GetPluginId(param);
            var editor = ExtEditPluginManager.Instance[pluginId];
            // Without a registered plugin, the fallback NewProgParamsEditor is shown.
            return editor != null ? editor.GetEditor(param, maintained==null?string.Empty:maintained.Version) : new NewProgParamsEditor();
        }
    }
}
