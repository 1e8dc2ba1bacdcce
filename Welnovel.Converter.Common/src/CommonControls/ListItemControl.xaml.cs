/*
 * Code-behind for a small control with two dependency properties: ItemName, which defaults to
 * "UnNamed" and has a change callback, and ItemValue, which defaults to an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Converter.Common.CommonControls {
  /// <summary>
  /// Interaction logic for ListItemControl.xaml
  /// </summary>
  public partial class ListItemControl {
    public ListItemControl() {
      InitializeComponent();
    }


	public static DependencyProperty ItemNameProperty = DependencyProperty.Register("ItemName", typeof(string), typeof(ListItemControl), new PropertyMetadata("UnNamed", NameCallBack));

	public static DependencyProperty ItemValueProperty = DependencyProperty.Register("ItemValue", typeof(string), typeof(ListItemControl), new FrameworkPropertyMetadata(""));

	public string ItemName {
        get { return (string)GetValue(ItemNameProperty); }
        set { SetValue(ItemNameProperty, value); }
    }

	/// <summary>
	/// The CLR property is typed object, but the property is registered as string, so the property
	/// system rejects any value that is neither a string nor null.
	/// </summary>
	public object ItemValue {
      get { return GetValue(ItemValueProperty); }
      set { SetValue(ItemValueProperty, value); }
    }

	/// <summary>
	/// The registered change callback for ItemName; it has no body, so a change to the name
	/// triggers nothing here.
	/// </summary>
	protected static void NameCallBack(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
    }
  }
}
