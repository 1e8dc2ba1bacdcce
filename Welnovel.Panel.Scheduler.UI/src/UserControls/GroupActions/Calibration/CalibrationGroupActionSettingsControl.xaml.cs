/*
 * Provides the WPF settings tab for the calibration group action, with its state shared through
 * the static AnalyticExtensionManager. The extension list shows only calibration-capable
 * extensions. The edit button opens the editor for the action's stored extension and settings. The
 * settings drop-down is refilled from the selected extension each time it opens. Both handlers act
 * only when the DataContext or sender has the expected type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.AnalyticUtils;
using Welnovel.Panel.Scheduler.GroupActions.Calibration;

namespace Welnovel.Panel.Scheduler.UI.UserControls.GroupActions.Calibration;

/// <summary>
/// Interaction logic for CalibrationGroupActionSettingsControl.xaml
/// </summary>
public partial class CalibrationGroupActionSettingsControl : UserControl, ITabControl
{
	public string TabName => BuildCalibrationGroupAction.ActionName;

	public VisibilityType VisibilityType => VisibilityType.Always;

	public IEnumerable<IPluginCommand> Commands => null;

	Visibility ITabControl.Visibility => base.Visibility;

	/// <summary>
	/// Defaults to false and is registered against this control type.
	/// </summary>
	public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(CalibrationGroupActionSettingsControl), new PropertyMetadata(false));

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

	public CalibrationGroupActionSettingsControl()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Only extensions whose type includes the Grad (calibration) flag are listed.
	/// </summary>
	private void ExtensionFilter(object sender, FilterEventArgs e)
	{
		e.Accepted = e.Item is PlannerExtension plannerExtension && plannerExtension.Type.HasFlag(ExtensionType.Grad);
	}

	private void EditSettingsClick(object sender, RoutedEventArgs e)
	{
		// Without a BuildCalibrationGroupAction as DataContext there are no settings to edit, so
		// the click does nothing.
		if (!(DataContext is BuildCalibrationGroupAction buildCalibrationGroupAction))
		{
			return;
		}
		AnalyticExtensionManager.EditExtension(buildCalibrationGroupAction.Settings.AnalyticExtensionId, buildCalibrationGroupAction.Settings.ExtensionSettings);
		// Reloads settings after the editor returns, so the drop-down reflects files the editor
		// may have created.
		AnalyticExtensionManager.UpdateExtensionSettings();
	}

	private void SettingsOpened(object sender, EventArgs e)
	{
		if (!(sender is ComboBox comboBox))
		{
			return;
		}
		// Refreshes settings files each time the list opens; nothing is listed while no extension is
		// selected.
		AnalyticExtensionManager.UpdateExtensionSettings();
		// The selected item is matched by Id against the manager's Extensions list, so settings
		// files are read from the manager's entry; an unknown Id yields null.
		PlannerExtension plannerExtension = CbExtensions.SelectedItem is PlannerExtension selectedExtension
			? AnalyticExtensionManager.Extensions.FirstOrDefault((PlannerExtension ex) => ex.Id.Equals(selectedExtension.Id))
			: null;
		comboBox.ItemsSource = plannerExtension?.SettingsFiles;
	}
}
