/*
 * Provides the code-behind for a tab that edits the device's HSConfig. It implements ITabControl
 * so the plugin host can list it with the other tabs. Config and TabName are dependency
 * properties, so PluginUI can bind both to shared sources. The tab is always visible, supplies no
 * commands, and keeps its other flags as plain properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.PeripheryPlugin.Common.UI;

namespace Welnovel.Periphery.ASHS.UI
{
	/// <summary>
	/// Interaction logic for HSConfigEdit.xaml
	/// </summary>
	public partial class HSConfigEdit: UserControl, ITabControl
	{
		/// <summary>
		/// This is a dependency property so that PluginUI can bind it to the shared configuration
		/// binding; it defaults to null until that binding supplies a value.
		/// </summary>
		public static readonly DependencyProperty ConfigProperty =
			DependencyProperty.Register(nameof(Config), typeof (HSConfig), typeof (HSConfigEdit),
				new PropertyMetadata(null));

		/// <summary>
		/// This is a dependency property so the host can apply its tab-name binding.
		/// </summary>
		public static readonly DependencyProperty TabNameProperty = 
			DependencyProperty.Register(nameof(TabName), typeof (string), typeof (HSConfigEdit),
				new PropertyMetadata(null));

		/// <summary>
		/// The default is true, whereas IsASANMode and IsChecked start as false.
		/// </summary>
		private bool _isHardwareStartConfigurable = true;

		public HSConfigEdit()
		{
			InitializeComponent();
		}

		public HSConfig Config
		{
			get { return (HSConfig) GetValue(ConfigProperty); }

			set { SetValue(ConfigProperty, value); }
		}

		public bool IsASANMode { get; set; }

		public bool IsHardwareStartConfigurable
		{
			get { return _isHardwareStartConfigurable; }
			set { _isHardwareStartConfigurable = value; }
		}

		/// <summary>
		/// This explicit implementation forwards the interface member to the control's own
		/// UIElement.Visibility.
		/// </summary>
		Visibility ITabControl.Visibility => Visibility;

		public string TabName
		{
			get { return (string)GetValue(TabNameProperty); }
			set { SetValue(TabNameProperty, value); }
		}

		/// <summary>
		/// The tab is shown in every case, whatever the host's visibility rules.
		/// </summary>
		public VisibilityType VisibilityType => VisibilityType.Always;

		public IEnumerable<IPluginCommand> Commands => Enumerable.Empty<IPluginCommand>();

		public bool IsChecked { get; set; }
	}
}
