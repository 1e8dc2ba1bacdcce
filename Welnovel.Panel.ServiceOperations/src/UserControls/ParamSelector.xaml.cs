/*
 * A user control that lets the user pick a device, a device number and a parameter from menus,
 * exposing the choice as the two-way ParamId dependency property. Each menu rebuilds its items
 * when opened, from the GcDevices of the active profile's state. Each click assigns a new ParamId
 * built from the old one plus the clicked item, instead of editing fields in place. Assigning a
 * new object is what makes the dependency property report a change. Parameters are grouped by
 * category, under a manual-entry item and a separator.
 */
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Profile;
using Welnovel.Panel.ServiceOperations.Properties;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Panel.ServiceOperations.UserControls
{
    /// <summary>
    /// Interaction logic for ParamSelector.xaml
    /// </summary>
    public partial class ParamSelector : UserControl
    {
        /// <summary>
        /// Tag of the manual-entry menu item. ParamClick compares against it.
        /// </summary>
        private const string ManualEnter = "ManualEnter";

        public ParamSelector()
        {
            InitializeComponent();
        }

        #region public properties
        /// <summary>
        /// BindsTwoWayByDefault pushes picks back to the bound source without Mode=TwoWay. The
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty ParamIdProperty =
            DependencyProperty.Register("ParamId", typeof(ParamId), typeof(ParamSelector), 
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public ParamId ParamId
        {
            get { return (ParamId)GetValue(ParamIdProperty); }
            set { SetValue(ParamIdProperty, value); }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Statically declared items are cleared before ItemsSource is assigned, because WPF
        /// rejects ItemsSource while Items has content. Once ItemsSource is in use, Clear is
        /// skipped.
        /// </summary>
        private void DeviceMenuOpened(object sender, RoutedEventArgs e)
        {
            var parentMenu = e.OriginalSource as MenuItem;
            if (parentMenu == null) return;
            Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return;
            ChromatographState<Profile.Profile> state = profile.State;
            if (state == null) return;
            if (parentMenu.Items.Count > 0 && parentMenu.ItemsSource == null) parentMenu.Items.Clear();
            // Keeps the first device of each DeviceId, ordered by OrderNumber. For example, A#1,
            // A#2 and B#1 give A#1 and B#1.
            parentMenu.ItemsSource = state.GcDevices.GroupBy(d => d.Param.Id.DeviceId)
                        .Select(g => g.FirstOrDefault()).OrderBy(d => d.Param.Info.OrderNumber);
        }

        /// <summary>
        /// Reads ParamId.DeviceId, so ParamId must already be set, normally by DeviceClick.
        /// </summary>
        private void DeviceNumberMenuOpened(object sender, RoutedEventArgs e)
        {
            var parentMenu = e.OriginalSource as MenuItem;
            if (parentMenu == null) return;
            Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return;
            ChromatographState<Profile.Profile> state = profile.State;
            if (state == null) return;
            if (parentMenu.Items.Count > 0 && parentMenu.ItemsSource == null) parentMenu.Items.Clear();
            String deviceId = ParamId.DeviceId;
            var numbers = state.GcDevices.Where(d => d.Param.Id.DeviceId == deviceId).Select(d => d.Param.Id.DeviceNumber).ToArray();
            // Falls back to number 1, which matches the number DeviceClick assigns.
            if (numbers.Length == 0)
                numbers = new[] { 1 };
            parentMenu.ItemsSource = numbers;
        }

        private void ParamMenuOpened(object sender, RoutedEventArgs e)
        {
            var parentMenu = e.OriginalSource as MenuItem;
            if (parentMenu == null) return;
            // Only the item tagged "Main" is rebuilt. Other items whose open reaches this handler
            // are left alone.
            if (!Equals(parentMenu.Tag, "Main")) return;
            Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return;
            ChromatographState<Profile.Profile> state = profile.State;
            if (state == null) return;
            if (parentMenu.Items.Count > 0 && parentMenu.ItemsSource == null) parentMenu.Items.Clear();
            String deviceId = ParamId.DeviceId;
            // Gathers parameters from every device matching both the current DeviceId and
            // DeviceNumber.
            Param[] deviceParams = state.GcDevices.Where(d => d.Param.Id.DeviceId == deviceId && 
                                                              d.Param.Id.DeviceNumber == ParamId.DeviceNumber)
                                                  .SelectMany(d => d.Params).OrderBy(p => p.Info.OrderNumber).ToArray();
            // Treats the category as flags: a parameter joins a group when it has all of the
            // category's bits. So Category = A|B appears under both A and B, and a zero-valued
            // member would match every parameter. Empty groups are dropped.
            var categoryItems = ((ParamCategory[])Enum.GetValues(typeof(ParamCategory)))
                .Select(category => new
                                        {
                                            category,
                                            categoryParams = deviceParams.Where(
                                                        p => (p.Info.Category & category) == category).ToList()
                                        })
                .Where(d => d.categoryParams.Any())
                .Select(d => new ParamCategoryGroup { Category = d.category, Params = d.categoryParams })
                .OfType<object>().ToList();
            // The list holds objects so the MenuItem, the Separator and the groups can sit in one
            // ItemsSource.
            categoryItems.Insert(0, new MenuItem() {Header = Welnovel.Panel.ServiceOperations.Properties.Resources.ParamSelector_ManualEnter, Tag = ManualEnter});
            categoryItems.Insert(1, new Separator());
            parentMenu.ItemsSource = categoryItems;
        }

        /// <summary>
        /// Picking a device resets the number to 1 and leaves the parameter fields unset.
        /// </summary>
        private void DeviceClick(object sender, RoutedEventArgs e)
        {
            var clickItem = e.OriginalSource as MenuItem;
            if (clickItem == null) return;
            var device = clickItem.DataContext as ChromatographDevice;
            if (device == null) return;
            ParamId = new ParamId()
                          {
                              DeviceId = device.Param.Id.DeviceId,
                              DeviceName = device.Param.Info.Device.Name,
                              DeviceNumber = 1
                          };
        }

        private void DeviceNumberClick(object sender, RoutedEventArgs e)
        {
            var clickItem = e.OriginalSource as MenuItem;
            if (clickItem == null) return;
            // DataContext is one of the ints from DeviceNumberMenuOpened. Info and Param are not
            // carried over.
            var deviceNumber = Convert.ToInt32(clickItem.DataContext);
            ParamId = new ParamId()
            {
                DeviceId = ParamId.DeviceId,
                DeviceName = ParamId.DeviceName,
                DeviceNumber = deviceNumber,
                ParameterId = ParamId.ParameterId,
                ParamName = ParamId.ParamName,
                IsParamIdManual = ParamId.IsParamIdManual
            };
        }

        /// <summary>
        /// Clicks arrive from parameter items, from the manual-entry item, or from group items
        /// whose DataContext is not a Param; the last kind returns without a change.
        /// </summary>
        private void ParamClick(object sender, RoutedEventArgs e)
        {
            var clickItem = e.OriginalSource as MenuItem;
            if (clickItem == null) return;
            var param = clickItem.DataContext as Param;
            if (param == null)
            {
                if (!Equals(clickItem.Tag, ManualEnter)) return;
                // Keeps the current ParameterId, empties the name and sets IsParamIdManual.
                var paramId = new ParamId()
                {
                    DeviceId = ParamId.DeviceId,
                    DeviceName = ParamId.DeviceName,
                    DeviceNumber = ParamId.DeviceNumber,
                    ParameterId = ParamId.ParameterId,
                    ParamName = "",
                    IsParamIdManual = true
                };
                ParamId = paramId; 
                return;
            }
            // Stores a Param built with new Param(param), rather than the menu's instance,
            // together with its Info.
            ParamId = new ParamId()
                          {
                              Info = param.Info,
                              Param = new Param(param),
                              DeviceId = ParamId.DeviceId,
                              DeviceName = ParamId.DeviceName,
                              DeviceNumber = ParamId.DeviceNumber,
                              ParameterId = param.Id.ParamId, 
                              ParamName = param.Info.Name,
                              IsParamIdManual = false
                          };
        }

        /// <summary>
        /// On a keyboard focus change, replaces ParamId with a copy of its id, number, name and
        /// manual fields. Info and Param are not copied, so they are left unset.
        /// </summary>
        private void ParamTextChanged(object sender, KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            ParamId = new ParamId()
            {
                DeviceId = ParamId.DeviceId,
                DeviceName = ParamId.DeviceName,
                DeviceNumber = ParamId.DeviceNumber,
                ParameterId = ParamId.ParameterId,
                ParamName = ParamId.ParamName,
                IsParamIdManual = ParamId.IsParamIdManual
            };
        }
        #endregion
    }
}
