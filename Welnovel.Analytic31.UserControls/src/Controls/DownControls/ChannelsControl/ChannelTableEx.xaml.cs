/*
 * Thin wrapper that forwards table setup, context-menu items and selection queries to the inner
 * channelTable element defined in its XAML.
 */
#region references

using System.Collections.Generic;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

#endregion

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    /// <summary>
    ///   Interaction logic for ChannelTableEx.xaml
    /// </summary>
    public partial class ChannelTableEx : IAnalytic31ViewControl, IChannelTable
    {
        
        public ChannelTableEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns this so that creation and setup can be chained, as in new
        /// ChannelTableEx().SetDataGridProps(id, name, storage).
        /// </summary>
        public ChannelTableEx SetDataGridProps(string id, string name, StorageType storage)
        {
            channelTable.SetDataGridProps(id, name, storage);
            return this;
        }

        public void AddToContextMenu(MenuItem menuItem)
        {
            channelTable.AddToContextMenu(menuItem);
        }

        /// <summary>
        /// Получить выбранные каналы
        /// </summary>
        /// <returns></returns>
        public IList<Channel> GetSelectedChannels()
        {
            // The selection is read from the inner table on each call and is not kept here.
            return channelTable.GetSelectedChannels();
        }
    }
}
