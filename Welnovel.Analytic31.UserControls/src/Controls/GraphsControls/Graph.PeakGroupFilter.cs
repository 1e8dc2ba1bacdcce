/*
 * Creates the peak group filter and shows its groups in wPanel as a Clear button followed by one
 * toggle button per group, each bound two-way to the group's IsActive and Color. Filter events
 * feed back into the graph: a changed set of groups rebuilds the buttons, and a caption refresh
 * request reruns the full caption refresh. MonochromeChart and ColorChart switch the channel
 * curves between black and their own colors.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.SpecialControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Linq;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    partial class Graph
    {
        protected void InitGroupFilter()
        {
            // Must run before captions or group buttons are built, since both read _groupFilter.
            _groupFilter = new PeakGroupFilter();
            _groupFilter.NeedRefreshPeakCaption += GroupFilterNeedRefreshPeakCaption;
            _groupFilter.GroupsChanged += GroupFilterGroupsChanged;
        }

        private void CreateGroups()
        {
            // The panel is rebuilt from scratch on each groups change, so old buttons and their
            // bindings are dropped; groups are listed by name.
            wPanel.Children.Clear();
            var button = new Button { Margin = new Thickness(2), Content = new TextBlock { Text = Properties.Resources.Graph_CreateGroups_Очистить, FontWeight = FontWeights.Normal } };
            button.Click += delegate { ClearAllGroupFilters(); };
            wPanel.Children.Add(button);
            var border = new Border { BorderThickness = new Thickness(1), Width = 1, Margin = new Thickness(3), BorderBrush = Brushes.Transparent };

            wPanel.Children.Add(border);
            foreach (var group in _groupFilter.Groups.OrderBy(a => a.Name))
                wPanel.Children.Add(CreateControlEx(group));
        }

        private UIElement CreateControlEx(FilterGroupItem item)
        {
            var container = new ToggleButton { Margin = new Thickness(2) };
            // Both bindings are two-way with PropertyChanged triggers, so toggling the button or
            // picking a color writes to the group at once.
            container.SetBinding(ToggleButton.IsCheckedProperty,
                new Binding("IsActive") { Source = item, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            var stack = new StackPanel { Orientation = Orientation.Horizontal };
            stack.Children.Add(new TextBlock { Text = item.Name, Margin = new Thickness(0, 0, 5, 0) });
            var picker = new ColorPicker { Width = 35, Margin = new Thickness(0, 0, 0, 0) };

            picker.SetBinding(ColorPicker.ColorProperty,
                new Binding("Color") { Source = item, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

            stack.Children.Add(picker);

            container.Content = stack;
            return container;
        }

        protected void ClearAllGroupFilters()
        {
            _groupFilter.Clear();
            ShowPeaksCaption();
        }

        private void MonochromeChart()
        {
            foreach (var cw in _channelWrappers)
            {
                // BlockColorChange is set here before the black temporary color and cleared in
                // ColorChart before UpdateColor, so the two methods are used as a pair.
                cw.BlockColorChange = true;
                cw.SetupTempColor(Colors.Black);
            }
        }

        private void ColorChart()
        {
            foreach (var cw in _channelWrappers)
            {
                cw.BlockColorChange = false;
                cw.UpdateColor();
            }
        }

        private void GroupFilterGroupsChanged()
        {
            CreateGroups();
        }

        private void GroupFilterNeedRefreshPeakCaption()
        {
            ShowPeaksCaption();
        }
    }
}
