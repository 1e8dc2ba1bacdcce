/*
 * Lets the user pick a device, a device number and a parameter from the active profile's
 * chromatograph state through nested menus, and stores the choice in ParamId. Each menu-opened
 * handler fills its menu's ItemsSource from the state's GcDevices when the menu opens, filtered by
 * what ParamId already holds, so the device has to be chosen before the number and parameter menus
 * show matching entries. Each click handler assigns a new ParamId built from the old one plus the
 * picked value, and because ParamId binds two-way by default, the binding source receives the new
 * object.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Profile;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.VacuumTest
{
    public partial class ChromParamSelector : UserControl
    {
        /// <summary>
        /// Tag of the manual-entry menu item, which ParamClick checks to tell it apart from items
        /// whose DataContext is a Param.
        /// </summary>
        private const string ManualEnter = "ManualEnter";

        public static readonly DependencyProperty ParamIdProperty = DependencyProperty.Register(
            "ParamId", typeof(ParamId), typeof(ChromParamSelector), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public ParamId ParamId
        {
            get { return (ParamId)GetValue(ParamIdProperty); }
            set { SetValue(ParamIdProperty, value); }
        }

        public ChromParamSelector()
        {
            InitializeComponent();
        }

        private void DeviceMenuOpened(object sender, RoutedEventArgs e)
        {
            var parent = e.OriginalSource as MenuItem;
            if (parent == null) return;
            var profilemanager = ProfileManager.Instance;
            var profile = profilemanager.ActiveProfile;
            if (profile == null) return;
            var state = profile.State as ChromatographState<Profile.Profile>;
            if (state == null) return;

            // WPF refuses to set ItemsSource while Items holds directly added children, so any
            // items declared in markup are cleared first; once ItemsSource is set, later openings
            // only swap the source.
            if (parent.Items.Count > 0 && parent.ItemsSource == null)
                parent.Items.Clear();

            // Gives one entry per DeviceId: devices sharing an id (e.g. DeviceId 5 with numbers 1
            // and 2) collapse to the first of the group, and the entries are sorted by
            // OrderNumber.
            parent.ItemsSource = state.GcDevices.GroupBy(d => d.Param.Id.DeviceId).Select(g => g.FirstOrDefault())
                .OrderBy(d => d.Param.Info.OrderNumber);
        }

        private void DeviceNumberMenuOpened(object sender, RoutedEventArgs e)
        {
            var parent = e.OriginalSource as MenuItem;
            if (parent == null) return;
            var profilemanager = ProfileManager.Instance;
            var profile = profilemanager.ActiveProfile;
            if (profile == null) return;
            var state = profile.State as ChromatographState<Profile.Profile>;
            if (state == null) return;

            if (parent.Items.Count > 0 && parent.ItemsSource == null)
                parent.Items.Clear();
            // Reads the device chosen earlier through DeviceClick, so only that device's numbers
            // are offered.
            var deviceId = ParamId.DeviceId;
            var numbers = state.GcDevices.Where(d => d.Param.Id.DeviceId == deviceId).Select(d => d.Param.Id.DeviceNumber).ToArray();
            // With no matching device, number 1 is still offered, the same number DeviceClick sets
            // by default.
            if (numbers.Length == 0) numbers = new[] { 1 };
            parent.ItemsSource = numbers;
        }

        private void ParamMenuOpened(object sender, RoutedEventArgs e)
        {
            var parent = e.OriginalSource as MenuItem;
            if (parent == null) return;
            // The routed open event also arrives from nested category items, and only the item
            // tagged "Main" is rebuilt.
            if (!Equals(parent.Tag, "Main")) return;
            var profilemanager = ProfileManager.Instance;
            var profile = profilemanager.ActiveProfile;
            if (profile == null) return;
            var state = profile.State as ChromatographState<Profile.Profile>;
            if (state == null) return;
            if (parent.Items.Count > 0 && parent.ItemsSource == null)
                parent.Items.Clear();

            var deviceId = ParamId.DeviceId;
            var deviceParams = state.GcDevices
                .Where(d => d.Param.Id.DeviceId == deviceId && d.Param.Id.DeviceNumber == ParamId.DeviceNumber)
                .SelectMany(d => d.Params).OrderBy(p => p.Info.OrderNumber).ToArray();


            // Builds one ParamCategoryGroup for each ParamCategory value that has parameters and
            // drops empty categories. Because of HasFlag, a parameter whose category holds several
            // flags appears under each of them. OfType<object> widens the list so a MenuItem and a
            // Separator can be inserted in front.
            var newParamSubItems = Enum.GetValues(typeof (ParamCategory)).OfType<ParamCategory>()
                                       .Select(category => new { category, categoryParams = deviceParams.Where(p => p.Info.Category.HasFlag(category)).ToList() })
                                       .Where(a => a.categoryParams.Any())
                                       .Select(a => new ParamCategoryGroup { Category = a.category, Params = a.categoryParams }).OfType<object>().ToList();

            //Ввести вручную
            newParamSubItems.Insert(0, new MenuItem { Header = "Ввести вручную", Tag = ManualEnter });
            newParamSubItems.Insert(1, new Separator());
            parent.ItemsSource = newParamSubItems;
        }

        private void DeviceClick(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as MenuItem;
            if (item == null) return;
            var device = item.DataContext as ChromatographDevice;
            if (device == null) return;
            // Choosing a device starts a fresh ParamId: the number resets to 1 and any parameter
            // selection is dropped.
            ParamId = new ParamId { DeviceId = device.Param.Id.DeviceId, DeviceName = device.Param.Info.Device.Name, DeviceNumber = 1 };
        }

        private void DeviceNumberClick(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as MenuItem;
            if (item == null) return;
            var number = Convert.ToInt32(item.DataContext);
            // DataContext is the int bound from the numbers array. Device and parameter fields are
            // kept and only the number changes, while Type is not carried over.
            ParamId = new ParamId { DeviceId = ParamId.DeviceId, DeviceName = ParamId.DeviceName, DeviceNumber = number, ParameterId = ParamId.ParameterId, ParamName = ParamId.ParamName, IsParamIdManual = ParamId.IsParamIdManual };
        }

        private void ParamClick(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as MenuItem;
            if (item == null) return;
            var param = item.DataContext as Param;
            if (param == null)
            {
                if (!Equals(item.Tag, ManualEnter)) return;
                // Manual mode keeps the current ParameterId but blanks ParamName and sets
                // IsParamIdManual.
                var paramId = new ParamId { DeviceId = ParamId.DeviceId, DeviceName = ParamId.DeviceName, DeviceNumber = ParamId.DeviceNumber, ParameterId = ParamId.ParameterId, ParamName = "", IsParamIdManual = true };
                ParamId = paramId;
            }
            else
                ParamId = new ParamId { DeviceId = ParamId.DeviceId, DeviceName = ParamId.DeviceName, DeviceNumber = ParamId.DeviceNumber, ParameterId = param.Id.ParamId, ParamName = param.Info.Name, IsParamIdManual = false, Type = param.Info.Type };
        }

        void ParamTextChanged(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            // On a keyboard focus change, reassigns a new ParamId with the same fields so the
            // property receives a new object for the two-way binding to write back; Type is not
            // copied.
            ParamId = new ParamId { DeviceId = ParamId.DeviceId, DeviceName = ParamId.DeviceName, DeviceNumber = ParamId.DeviceNumber, ParameterId = ParamId.ParameterId, ParamName = ParamId.ParamName, IsParamIdManual = ParamId.IsParamIdManual };
        }
    }
}
