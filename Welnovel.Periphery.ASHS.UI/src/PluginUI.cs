/*
 * Serves as the UI entry point of the headspace plugin for the host. It assembles the default
 * autosampler tabs together with the HSConfig editor and a service tab. It adds columns for
 * incubation time, user delay and evaporator number, opens the method editor on a chosen method,
 * and supplies the timeline as the control placed above. The constructor registers resource
 * managers so that Enums can find display text in these libraries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS.Properties;
using Welnovel.Periphery.ASHS.TimeLine;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.ASService.UI;
using Welnovel.PeripheryPlugin.Common.UI;

namespace Welnovel.Periphery.ASHS.UI
{
	public class PluginUI : IPeripheralPluginUISpecialControls
	{
		public PluginUI()
		{
			Enums.AddResourceManager(Resources.ResourceManager);
			Enums.AddResourceManager(Periphery.ASCommon.Properties.Resources.ResourceManager);
			Enums.AddResourceManager(PeripheryPlugin.Common.Properties.Resources.ResourceManager);
		}

		public string Id => "Welnovel.Periphery.ASHS";

		public IEnumerable<ITabControl> GetTabControls()
		{
			// The config editor is placed at index 1, directly after the first default tab. The
			// service tab is appended last.
			var ret = ASControls.GetDefaultTabControls(false).ToList();

			var hsConfig = new HSConfigEdit();
			BindingOperations.SetBinding(hsConfig, HSConfigEdit.ConfigProperty,
				ASControls.ConfigBinding);
			ASControls.ApplyTabNameBinding(hsConfig, HSConfigEdit.TabNameProperty);

			ret.Insert(1, hsConfig);

			ret.Add(new ServiceUI(DagType.Hs));

			return ret;
		}

		public IEnumerable<IColumnControl> GetColumnsControl()
		{
			// Column keys carry the plugin Id as a prefix, so the incubation column's key is
			// "Welnovel.Periphery.ASHS_IncubationTime". The two time columns pass through
			// SecToMinConverter.
			foreach (var dc in ASControls.GetDefaultColumnControls(((IPluginMetadata)this).Id))
			{
				yield return dc;
			}

			yield return ASColumnControls.GetDoubleColumnControl(
					PeripheryPlugin.Common.UI.Properties.Resources.ColumnControls_IncubationTime, "IncubationTime",
					$"{Id}_IncubationTime", SecToMinConverter.Instance);

			yield return ASColumnControls.GetDoubleColumnControl(
					PeripheryPlugin.Common.UI.Properties.Resources.ColumnControls_UserDelay, "UserDelay",
					$"{Id}_UserDelay", SecToMinConverter.Instance);

			yield return ASColumnControls.GetIntColumnControl(
				PeripheryPlugin.Common.UI.Properties.Resources.ColumnControls_EvaporatorNumber, "EvaporatorNumber",
				$"{Id}_EvaporatorNumber", null);
		}

		public void ShowEditor(IPeripheralSettings settings,
			IEnumerable<ITabControl> controls)
		{
			if(controls == null)
				return;

			// Settings must be HSSettings, because a direct cast throws for any other type. Only
			// the first MethodEdit in the list is told to select the method.
			var hsConfig = (HSSettings)settings;
			var methodEdit = controls.FirstOrDefault(a => a is MethodEdit) as MethodEdit;
			if(methodEdit != null)
				methodEdit.Select(hsConfig.Method);
		}

		public UIElement GetUpControl(IPeripheralDevice device)
		{
			// A device that is not an HSDevice becomes null, and the timeline then subscribes to
			// nothing.
			return new HSTimeLine { HSDevice = device as HSDevice };
		}
	}
}
