/*
 * Shows the settings tree and copies its selected item into SelectedSettings. Select(id) expands
 * the tree to the node with that id, or to the first top-level node when id is null or empty. If
 * the control has not loaded yet, the id is kept and applied on the first Loaded event, after
 * which the handler detaches itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls
{
    public partial class SettingsMaster
    {
        public static readonly DependencyProperty SettingsModelViewProperty =
            DependencyProperty.Register("SettingsModelView", typeof(SettingsModelView), typeof(SettingsMaster),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedSettingsProperty =
            DependencyProperty.Register("SelectedSettings", typeof(SettingsNodeView), typeof(SettingsMaster),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Id requested before loading; it is applied on the first Loaded event and is not cleared
        /// afterwards.
        /// </summary>
        private string _needToSelect;

        public SettingsMaster()
        {
            InitializeComponent();
            Loaded += SettingsMaster_Loaded;
        }
        
        private void SettingsMaster_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= SettingsMaster_Loaded;
            Expand(_needToSelect);
        }

        public void Select(string id)
        {
            if (IsLoaded)
            {
                Expand(id);
            }
            else
            {
                _needToSelect = id;
            }
        }

        /// <summary>
        /// Pushes the node and its ancestors below RootNode onto a stack, so the top-level ancestor
        /// comes off first. For node C under B under top-level A, the code pushes C, then B, then
        /// A, and stops because A's Root is RootNode. Nothing happens when there is no model or no
        /// matching node.
        /// </summary>
        private void Expand(string id)
        {
            var settingsModelView = SettingsModelView;
            if (settingsModelView == null)
                return;

            IIdTreeObject<SettingsNodeView> node = string.IsNullOrEmpty(id) ?
                settingsModelView.RootNode.NextItems.FirstOrDefault() :
                settingsModelView.FindNode(id);

            if (node == null)
                return;

            var stack = new Stack<IIdTreeObject<SettingsNodeView>>();
            do
            {
                stack.Push(node);
                node = node.Root;
            }
            while (node != null && node != settingsModelView.RootNode);

            GuiUtils.SelectTreeItem(treeView, stack);
        }

        public SettingsModelView SettingsModelView
        {
            get { return (SettingsModelView)GetValue(SettingsModelViewProperty); }
            set { SetValue(SettingsModelViewProperty, value); }
        }

        public SettingsNodeView SelectedSettings
        {
            get { return (SettingsNodeView)GetValue(SelectedSettingsProperty); }
            set { SetValue(SelectedSettingsProperty, value); }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var tv = (TreeView)sender;
            // An item that is not a SettingsNodeView sets SelectedSettings to null.
            SelectedSettings = tv.SelectedItem as SettingsNodeView;
        }
    }
}
