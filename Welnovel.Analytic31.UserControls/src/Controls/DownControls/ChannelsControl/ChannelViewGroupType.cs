using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
	/// <summary>
	/// Тип объединения каналов при отображении.
	/// </summary>
	public enum ChannelViewGroupType
	{
		None,
		Group
	}
}
