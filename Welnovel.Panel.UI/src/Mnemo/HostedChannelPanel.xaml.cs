/*
 * Wraps a ChannelPanel in a user control and exposes it through the read-only Panel property.
 */
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Mnemo
{
	/// <summary>
	/// Логика взаимодействия для HostedChannelPanel.xaml
	/// </summary>
	public partial class HostedChannelPanel : UserControl
	{
 		public HostedChannelPanel()
		{
			InitializeComponent();
		}

		public ChannelPanel Panel
		{
			get { return _panel; }
		}
	}
}
