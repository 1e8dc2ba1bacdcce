/*
 * Extends the WPF DataGrid with SelectedItemsEx, a list copy of the selected items. On every
 * selection change the list is replaced and announced through PropertyChanged, so bindings can
 * follow the selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace Welnovel.Panel.Periphery.ASCommon
{
  public class DataGridEx : DataGrid, INotifyPropertyChanged
  {
    public DataGridEx()
    {
      SelectionChanged += DataGridExSelectionChanged;
      SelectedItemsEx = new List<object>();
    }
    public IList SelectedItemsEx { get; set; }

    private void DataGridExSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // A new list is built each time, so a reference taken earlier does not track later
      // selections.
      SelectedItemsEx = SelectedItems.Cast<object>().ToList();
      OnPropertyChanged("SelectedItemsEx");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [Localizable(false)]
    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
