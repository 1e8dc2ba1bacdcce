using System.Collections.Generic;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
	/// <summary>
	/// Таблица каналов.
	/// </summary>
	public interface IChannelTable
	{
		/// <summary>
		/// Добавить пункт в контекстное меню.
		/// </summary>
		/// <param name="menuItem">пункт меню.</param>
		void AddToContextMenu(MenuItem menuItem);

		/// <summary>
		/// Получить выбранные каналы.
		/// </summary>
		/// <returns>выбранные каналы.</returns>
		IList<Channel> GetSelectedChannels();
	}
}
