/*
 * Lets a control expose observable collections of commands and tab items, so that changes to
 * either can be watched.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Welnovel.Panel.Scheduler.UI.UserControls
    {
    internal interface ICommandSourceControl
        {
        ObservableCollection<object> Commands { get; }
        ObservableCollection<TabItem> Tabs { get; }
        }
    }
