/*
 * Lets the user pick a device, a device number and a parameter from cascading menus, and stores
 * the choice in the two-way ParamId dependency property. Each menu's Opened handler fills its
 * ItemsSource from the GcDevices of the active profile's state. Each Click handler reads the
 * clicked item's DataContext and assigns a new ParamId built from the current one. The device
 * number and parameter menus filter by the current ParamId's DeviceId and DeviceNumber, so the
 * device choice drives what they list. ParamCategoryGroup carries one category and its params as
 * an item of the parameter menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Profile;
using Welnovel.Panel.ServiceOperations.Properties;

namespace Welnovel.Panel.UI.Controls
{
	public partial class ParamSelector 
	{
        /// <summary>
        /// Tag that marks the manual-entry item added in ParamMenuOpened; ParamClick compares
        /// against it to tell that item apart from parameter items.
        /// </summary>
        private const string ManualEnter = "ManualEnter";

		public ParamSelector()
		{
			this.InitializeComponent();
		}

        #region ParamId

        /// <summary>
        /// Binds two-way by default, so a binding declared without a Mode pushes each ParamId
        /// assigned by the handlers below back to its source.
        /// </summary>
        public static readonly DependencyProperty ParamIdProperty =
            DependencyProperty.Register("ParamId", typeof(ParamId), typeof(ParamSelector),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        
        public ParamId ParamId
        {
            get { return (ParamId)GetValue(ParamIdProperty); }
            set { SetValue(ParamIdProperty, value); }
        }

        #endregion ParamId

        #region Devices Menu

        private void DeviceMenuOpened(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the menu item that actually opened, which can differ from sender
            // when the handler is attached to a parent item.
            var menu = e.OriginalSource as MenuItem;
            if (menu == null) return;

            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return;

            var state = profile.State;
            if (state == null) return;

            // WPF throws if ItemsSource is set while Items holds directly added entries, so any
            // entries declared in markup are dropped first; once ItemsSource is set, this step is
            // skipped on later openings.
            if (menu.Items.Count > 0 && menu.ItemsSource == null)
                menu.Items.Clear();

            // Keeps one entry per DeviceId, with the first device of each group standing for all
            // its numbers: devices A#1, A#2 and B#1 give A#1 and B#1. The result is then sorted by
            // the param's OrderNumber.
            menu.ItemsSource = state.GcDevices.GroupBy(d => d.Param.Id.DeviceId).Select(g => g.FirstOrDefault()).OrderBy(d=>d.Param.Info.OrderNumber);
        }
        
        private void DeviceNumberMenuOpened(object sender, RoutedEventArgs e)
        {
            var menu = e.OriginalSource as MenuItem;
            if (menu == null) return;

            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return;

            var state = profile.State;
            if (state == null) return;

            if (menu.Items.Count > 0 && menu.ItemsSource == null)
                menu.Items.Clear();

            var deviceId = this.ParamId.DeviceId;
            // Lists every DeviceNumber present for the current DeviceId, in GcDevices order.
            var numbers = state.GcDevices.Where(d => d.Param.Id.DeviceId == deviceId).Select(d=>d.Param.Id.DeviceNumber).ToArray();

            // Falls back to number 1 so the menu always offers one choice, matching the number
            // that DeviceClick assigns.
            if (numbers.Length == 0)
                numbers = new[] { 1 };

            menu.ItemsSource = numbers;
        }

        private void ParamMenuOpened(object sender, RoutedEventArgs e)
        {
            var menu = e.OriginalSource as MenuItem;
            if (menu == null) return;

            //this menu is made for main menu only!!
            if (!Equals(menu.Tag, "Main")) return;

            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return;

            var state = profile.State;
            if (state == null) return;


            if (menu.Items.Count > 0 && menu.ItemsSource == null)
                menu.Items.Clear();

            var deviceId = this.ParamId.DeviceId;

            // Collects the params of every device matching both the current DeviceId and the
            // current DeviceNumber, ordered by OrderNumber.
            var deviceParams =
                    state.GcDevices
                        .Where(d => d.Param.Id.DeviceId == deviceId && d.Param.Id.DeviceNumber == this.ParamId.DeviceNumber)
                        .SelectMany(d => d.Params)
                        .OrderBy(p => p.Info.OrderNumber).ToArray();


            // Builds one ParamCategoryGroup for each enum value that has at least one param whose
            // Category has that flag. A param carrying several flags appears in several groups,
            // and empty categories are left out. OfType<object> widens the list so a MenuItem and
            // a Separator can be inserted into it.
            var categoryGroups = Enum.GetValues(typeof (ParamCategory))
                .OfType<ParamCategory>()
                .Select(category => new
                                        {
                                            category,
                                            categoryParams =
                                        deviceParams.Where(p => p.Info.Category.HasFlag(category)).ToList()
                                        })
                .Where(a => a.categoryParams.Any())
                .Select(a => new ParamCategoryGroup
                                 {
                                     Category = a.category,
                                     Params = a.categoryParams
                                 }).OfType<object>().ToList();

            // The manual entry goes first and a separator second, so both appear even when the
            // device has no params.
            categoryGroups.Insert(0,new MenuItem(){Header = Welnovel.Panel.ServiceOperations.Properties.Resources.ParamSelector_ManualEnter, Tag = ManualEnter});
            categoryGroups.Insert(1, new Separator());

            menu.ItemsSource = categoryGroups;

        }

        #endregion Devices Menu

        #region Menu item Click

        private void DeviceClick(object sender, RoutedEventArgs e)
        {
            var menu = e.OriginalSource as MenuItem;
            if (menu == null) return;

            // A generated item's DataContext is the ChromatographDevice from DeviceMenuOpened's
            // ItemsSource; any other item is ignored.
            var device = menu.DataContext as ChromatographDevice;
            if (device == null) return;

            // Starts a fresh ParamId: the number resets to 1 and the parameter fields stay at
            // their defaults, so a previous parameter choice is not carried over to the new
            // device.
            this.ParamId = new ParamId()
            {
                DeviceId = device.Param.Id.DeviceId,
                DeviceName = device.Param.Info.Device.Name,
                DeviceNumber = 1
            };
        }

        private void DeviceNumberClick(object sender, RoutedEventArgs e)
        {
            MenuItem menu = e.OriginalSource as MenuItem;
            if (menu == null) return;

            // Items come from the int array built in DeviceNumberMenuOpened, so DataContext is the
            // boxed number.
            var device = System.Convert.ToInt32(menu.DataContext);
            
            // Copies every other field so that only the number changes.
            this.ParamId = new ParamId()
            {
                DeviceId = this.ParamId.DeviceId,
                DeviceName = this.ParamId.DeviceName,
                DeviceNumber = device,
                ParameterId = this.ParamId.ParameterId,
                ParamName = this.ParamId.ParamName,
                IsParamIdManual = this.ParamId.IsParamIdManual,
                Type = this.ParamId.Type
            };
        }

        private void ParamClick(object sender, RoutedEventArgs e)
        {
            var menu = e.OriginalSource as MenuItem;
            if (menu == null) return;

            var param = menu.DataContext as Param;
            // A null Param means either the manual-entry item, recognised by its Tag, or another
            // item such as a category entry, which is ignored.
            if (param == null)
            {
                if (!Equals(menu.Tag, ManualEnter)) return;

                // Keeps the current ParameterId, clears the name and marks it as manual; Type is
                // not copied and stays at its default.
                var paramId = new ParamId()
                {
                    DeviceId = this.ParamId.DeviceId,
                    DeviceName = this.ParamId.DeviceName,
                    DeviceNumber = this.ParamId.DeviceNumber,
                    ParameterId = this.ParamId.ParameterId,
                    ParamName = "",
                    IsParamIdManual = true
                };

                this.ParamId = paramId;

                return;
            }

            // Takes the id, name and type from the chosen param and clears the manual flag.
            this.ParamId = new ParamId()
            {
                DeviceId = this.ParamId.DeviceId,
                DeviceName = this.ParamId.DeviceName,
                DeviceNumber = this.ParamId.DeviceNumber,
                ParameterId = param.Id.ParamId,
                ParamName = param.Info.Name,
                IsParamIdManual = false,
                Type = param.Info.Type
            };
        }

        #endregion Manu item Click

        #region Param

        private void ParamTextChanged(object sender, KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            // Assigns a new instance copying every field of the current one when keyboard focus
            // changes, so the property is set to a different object than it held before.
            this.ParamId = new ParamId()
            {
                DeviceId = this.ParamId.DeviceId,
                DeviceName = this.ParamId.DeviceName,
                DeviceNumber = this.ParamId.DeviceNumber,
                ParameterId = this.ParamId.ParameterId,
                ParamName = this.ParamId.ParamName,
                IsParamIdManual = this.ParamId.IsParamIdManual,
                Type = this.ParamId.Type
            };
        }
        #endregion Param
    }

    /// <summary>
    /// Item of the parameter menu built in ParamMenuOpened: one category and the params carrying
    /// its flag, in OrderNumber order.
    /// </summary>
    public class ParamCategoryGroup
    {
        public ParamCategory Category { get;set ;}
        public List<Param> Params { get;set;}
    }
}
