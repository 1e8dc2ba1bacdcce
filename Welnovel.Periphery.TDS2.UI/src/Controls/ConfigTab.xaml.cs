/*
 * Code-behind for a tab that is always visible and offers a single save command taken from its
 * XAML resources. That command is enabled only while the grid's data context is a TdsDevice whose
 * channel is connected. Running it writes the configuration to the instrument. A firmware click
 * queues that firmware's upload as a work item instead of running it in the handler.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Periphery.TDS2.UI.Helpers;
using Welnovel.Periphery.TDS2.UI.Properties;
using PluginCommand = Welnovel.Periphery.TDS2.UI.Helpers.PluginCommand;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
	public partial class ConfigTab : UserControl, ITabControl
	{

		public static readonly DependencyProperty IsCheckedProperty = 
			DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(ConfigTab), new PropertyMetadata(false));

		public bool IsChecked
		{
			get => (bool)GetValue(IsCheckedProperty);
			set => SetValue(IsCheckedProperty, value);
		}

		public ConfigTab()
		{
			InitializeComponent();
		}

		public string TabName => Properties.Resources.TDAConfig;

		public VisibilityType VisibilityType
		{
			get => VisibilityType.Always;
		}

		public IEnumerable<IPluginCommand> Commands
		{
			get
			{
				// The command comes from the resource dictionary. A missing key yields null, and
				// an entry that is not an IPluginCommand makes the cast throw.
				yield return (IPluginCommand)Resources[@"CommandSaveConfig"];
			}
		}

		private bool Filter(Param param)
		{
			// && binds tighter than ||, so GodMode gates only hidden parameters, while expert ones
			// always pass.
			return param.Info.Category.HasFlag(ParamCategory.Expert) ||
			       param.Info.Category.HasFlag(ParamCategory.Hidden) && GlobalFlagsManager.Instance.GodMode;
		}

		private void FirmwareClick(object sender, RoutedEventArgs e)
		{
			// Clicks whose sender has no TdsFirmware data context are ignored.
			if (sender is not FrameworkElement { DataContext: TdsFirmware firmware })
			{
				return;
			}

			PanelThreadHelper.QueueUserWorkItem(firmware.Upload);
		}

		private bool CommandSaveConfigCanExecute(PluginCommand arg)
		{
			return Grd.DataContext is TdsDevice { Communication.Channel.IsConnected: true };
		}

		private void CommandSaveConfigExecuted(PluginCommand obj)
		{
			if (Grd.DataContext is not TdsDevice peripheral)
			{
				return;
			}

			peripheral.Instrument.SaveConfigToInstrument();
		}
	}
}
