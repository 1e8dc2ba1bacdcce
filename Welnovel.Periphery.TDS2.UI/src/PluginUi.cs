/*
 * Supplies the TDS2 peripheral's interface to the host: three tabs, four grid columns, and an
 * editor entry that opens the mode tab. Three of the columns pair a view control with an editing
 * control. Both controls of a pair bind to one path under PeripheralSettings.Internal with
 * PropertyChanged updates, so each edit reaches the source and the view at once. Columns carry
 * fixed GUID identifiers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.TDS2.UI.Controls;
using Welnovel.Periphery.TDS2.UI.Properties;
using Binding = System.Windows.Data.Binding;

namespace Welnovel.Periphery.TDS2.UI
{
	public class PluginUi : IPeripheralPluginUI, IPluginMetadata
	{
		public string Id => "Welnovel.Periphery.TDS2";

		/// <summary>
		/// New tab instances are created on each enumeration, so ShowEditor must receive the same
		/// instances the host displays.
		/// </summary>
		public IEnumerable<ITabControl> GetTabControls()
		{
			yield return new ModeTab();
			yield return new ConfigTab();
			yield return new LogTab();
		}

		/// <summary>
		/// This is an iterator, so the bindings and controls are built only when enumeration
		/// starts, and again on every enumeration.
		/// </summary>
		public IEnumerable<IColumnControl> GetColumnsControl()
		{
			// nameof keeps the path in step with renames of Internal and Tube1. The path resolves
			// against the controls' data context.
			var bindingMainTube = new Binding($"PeripheralSettings.{nameof(TdsSettings.Internal)}.{nameof(TdsSettings.Internal.Tube1)}")
			{
				UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
			};

			var viewControlMainTube = new IntTextBlock()
			{
				Tag = @"FillIncrement"
			};

			var editingControlMainTube = new IntTextBox();
			// One Binding object serves both targets, and WPF creates a separate expression for
			// each.
			viewControlMainTube.SetBinding(IntTextBlock.ValueProperty, bindingMainTube);
			editingControlMainTube.SetBinding(IntTextBox.ValueProperty, bindingMainTube);

			var bindingReserveTube = new Binding($"PeripheralSettings.{nameof(TdsSettings.Internal)}.{nameof(TdsSettings.Internal.Tube2)}")
			{
				UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
			};

			var viewControlReserveTube = new IntTextBlock()
			{
				Tag = @"FillIncrement"
			};

			var editingControlReserveTube = new IntTextBox();
			viewControlReserveTube.SetBinding(IntTextBlock.ValueProperty, bindingReserveTube);
			editingControlReserveTube.SetBinding(IntTextBox.ValueProperty, bindingReserveTube);

			var editingControlDelay = new DoubleTextBox();
			var viewControlDelay = new DoubleTextBlock();

			var bindingDelay = new Binding($"PeripheralSettings.{nameof(TdsSettings.Internal)}.{nameof(TdsSettings.Internal.Delay)}")
			{
				UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
			};

			editingControlDelay.SetBinding(DoubleTextBox.ValueProperty, bindingDelay);
			viewControlDelay.SetBinding(DoubleTextBlock.ValueProperty, bindingDelay);

			yield return new ColumnControl()
			{
				Name = Resources.MainTube,
				Control = viewControlMainTube,
				EditingControl = editingControlMainTube,
				Id = "{E7CB308B-988F-4179-8B0E-02F05D3AD015}"
			};

			yield return new ColumnControl()
			{
				Name = Resources.ReserveTube,
				Control = viewControlReserveTube,
				EditingControl = editingControlReserveTube,
				Id = "{6FB8DB3B-D60E-4D9C-8569-BE7FF0FDA904}"
			};

			// The mode column uses ready-made view and editor controls with no binding set here.
			yield return new ColumnControl()
			{
				Name = Resources.TDAMode,
				Control = new ModeColumnViewControl(),
				EditingControl = new ModeColumnEditorControl(),
				Id = "{1990BCB0-7993-47FF-BBF6-86DE6E60C5BC}"
			};

			yield return new ColumnControl()
			{
				Name = Resources.Delay,
				Control = viewControlDelay,
				EditingControl = editingControlDelay,
				Id = "{C876BA86-3654-4861-AE91-99462A9F4BE7}"
			};
		}

		public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
		{
			// Any settings other than TdsSettings are ignored.
			if(settings is not TdsSettings peripheralSettings)
			{
				return;
			}

			// Without a ModeTab among the controls, nothing is selected.
			if(controls.OfType<ModeTab>().FirstOrDefault() is not { } modeTab)
			{
				return;
			}

			// The stored mode is copied before the tab is checked.
			modeTab.SelectedModeId = peripheralSettings.Internal.Mode;
			modeTab.IsChecked = true;
		}

	}
}
