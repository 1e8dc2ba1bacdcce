/*
 * Settings tab for the retention time lock single action, titled with
 * RetentionTimeLockAction.NAME. It is always visible, reports IsChecked as false and offers no
 * commands, so its content comes from the XAML alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.SingleActions.RetentionTimeLock;

namespace Welnovel.Panel.Scheduler.UI.UserControls.SingleActions.RetentionTimeLock;

/// <summary>
/// Interaction logic for RetentionTimeLockSingleActionSettingsControl.xaml
/// </summary>
public partial class RetentionTimeLockSingleActionSettingsControl : UserControl, ITabControl, IComponentConnector
{
	public string TabName => RetentionTimeLockAction.NAME;

	public VisibilityType VisibilityType => VisibilityType.Always;

	/// <summary>
	/// An empty sequence rather than null, so callers can enumerate it without a null check.
	/// </summary>
	public IEnumerable<IPluginCommand> Commands => Enumerable.Empty<IPluginCommand>();

	Visibility ITabControl.Visibility => base.Visibility;

	public bool IsChecked => false;

	public RetentionTimeLockSingleActionSettingsControl()
	{
		InitializeComponent();
	}
}
