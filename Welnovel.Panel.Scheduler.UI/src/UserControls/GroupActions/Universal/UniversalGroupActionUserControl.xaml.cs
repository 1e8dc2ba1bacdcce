/*
 * Settings tab for a universal group action, which it reads from DataContext as a
 * UniversalGroupAction. The edit handler passes the action's extension id and extension settings
 * to AnalyticExtensionManager for editing, then refreshes the manager's extension settings. When
 * the settings-file combo box opens, the manager's settings are refreshed first. The extension
 * selected in CbExtensions is then looked up again by id in the manager's list, and that
 * extension's settings files fill the combo box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.AnalyticUtils;
using Welnovel.Panel.Scheduler.GroupActions.Universal;
using Welnovel.Panel.Scheduler.UI.UserControls.GroupActions.Calibration;

namespace Welnovel.Panel.Scheduler.UI.UserControls.GroupActions.Universal;

/// <summary>
/// Interaction logic for UniversalGroupActionUserControl.xaml
/// </summary>
public partial class UniversalGroupActionUserControl : UserControl, ITabControl
{
	/// <summary>
	/// Plain dependency property defaulting to false; nothing in this control sets it, so it holds
	/// only what bindings or callers assign.
	/// </summary>
	public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(UniversalGroupActionUserControl), new PropertyMetadata(false));

	public string TabName => UniversalGroupAction.ActionName;

	public VisibilityType VisibilityType => VisibilityType.Always;

	public IEnumerable<IPluginCommand> Commands => null;

	Visibility ITabControl.Visibility => base.Visibility;

	public bool IsChecked
	{
		get
		{
			return (bool)GetValue(IsCheckedProperty);
		}
		set
		{
			SetValue(IsCheckedProperty, value);
		}
	}

	public UniversalGroupActionUserControl()
	{
		InitializeComponent();
	}

	private void EditSettingsClick(object sender, RoutedEventArgs e)
	{
		// Any other DataContext, including null, makes the click do nothing.
		if (!(DataContext is UniversalGroupAction universalGroupAction))
		{
			return;
		}
		AnalyticExtensionManager.EditExtension(universalGroupAction.Settings.AnalyticExtensionId, universalGroupAction.Settings.ExtensionSettings);
		AnalyticExtensionManager.UpdateExtensionSettings();
	}

	private void SettingsOpened(object sender, EventArgs e)
	{
		if (!(sender is ComboBox comboBox))
		{
			return;
		}
		// The refresh runs before the lookup so the settings files are read from the manager's
		// current extension list rather than from the selected item's own instance.
		AnalyticExtensionManager.UpdateExtensionSettings();
		// No selected extension, or an unknown id, leaves the list empty.
		PlannerExtension plannerExtension = CbExtensions.SelectedItem is PlannerExtension selectedExtension
			? AnalyticExtensionManager.Extensions.FirstOrDefault((PlannerExtension ex) => ex.Id.Equals(selectedExtension.Id))
			: null;
		comboBox.ItemsSource = plannerExtension?.SettingsFiles;
	}
}
