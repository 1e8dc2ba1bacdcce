/*
 * Shows the result of an ASTMD2425Extension as a grouped list. Refresh builds a new view from
 * Extension.Result, groups it by each component's Group property and assigns it to Items, which
 * raises PropertyChanged so that bindings pick up the new view. Extension must be set before
 * Refresh is called.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.ASTMD2425;

namespace Welnovel.Analytic31.ASTMD2425.UI
{
  /// <summary>
  /// Логика взаимодействия для ASTMD2425ResultViewControl.xaml
  /// </summary>
  public partial class ASTMD2425ResultViewControl : UserControl, Analytic31.Calculation.IControl, INotifyPropertyChanged
  {
    private ListCollectionView _items;

    /// <summary>
    /// Конструктор.
    /// </summary>
    public ASTMD2425ResultViewControl()
    {
      InitializeComponent();
    }

    public ASTMD2425Extension Extension { get; set; }

    public ListCollectionView Items
    {
      get { return _items; }

      private set
      {
        _items = value;
        // Raised on every assignment, so bound elements switch to the new view even when it holds
        // the same items.
        OnPropertyChanged("Items");
      }
    }

    public bool CustomScroll
    {
      get { return true; }
    }

    /// <summary>
    /// Refresh.
    /// </summary>
    public void Refresh()
    {
      // If Result is null or is not a CalcComponent sequence, an empty array is used, so the view
      // comes out empty instead of failing.
      var items = new ListCollectionView(
        (Extension.Result as IEnumerable<CalcComponent> ?? new CalcComponent[0]).ToList());
      items.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
      Items = items;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
