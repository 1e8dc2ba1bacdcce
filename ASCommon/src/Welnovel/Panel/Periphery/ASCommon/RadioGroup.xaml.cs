/*
 * A user control that shows one radio button for each item in Items and keeps SelectedValue in
 * step with the checked button. Each button's IsChecked is bound two-way to SelectedValue, with
 * RadioGroupConverter and the button's own item as converter parameter. When SelectedValue
 * changes, the button whose item it is becomes checked. Checking a button writes its item back to
 * SelectedValue. Header is a plain notifying property, and GroupItem is a minimal named item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Panel.Periphery.ASCommon
{
  public partial class RadioGroup : UserControl, INotifyPropertyChanged
  {
    [Localizable(false)]
    public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register
    (
      "SelectedValue", 
      typeof(IGroupItem), 
      typeof(RadioGroup),
      new PropertyMetadata(null, Changed)
    );

    //------------------------------------------------------------------------
    static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    //------------------------------------------------------------------------
    public IGroupItem SelectedValue
    {
      get { return (IGroupItem)GetValue(SelectedValueProperty); }
      set { SetValue(SelectedValueProperty, value); }
    }

    IEnumerable<IGroupItem> _items;
    public IEnumerable<IGroupItem> Items
    {
      get { return _items; }
      set
      {
        _items = value;
        // Buttons are rebuilt only when Items is assigned; items added later to the same
        // collection get no button.
        CreateVisualItems();
        OnPropertyChanged("Items");
      }
    }

    //------------------------------------------------------------------------
    [Localizable(false)]
    void CreateVisualItems()
    {
      // Old buttons go first, so a null Items leaves the group empty.
      stackPanel.Children.Clear();
      if (Items == null)
          return;
      foreach (var item in Items)
      {
        RadioButton rb = new RadioButton();
        rb.Content = item.Name;
        // Every button binds to this control's SelectedValue; the converter parameter tells the
        // buttons apart.
        BindingOperations.SetBinding
          (
            rb,
            RadioButton.IsCheckedProperty,
            new Binding("SelectedValue")
              {
                Source = this,
                ConverterParameter = item,
                Converter = RadioGroupConverter.Instance,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay
              }
          );
        stackPanel.Children.Add(rb);
      }
    }

    string _header = null;
    public string Header
    {
      get { return _header; }
      set { _header = value; OnPropertyChanged("Header"); }
    }

    //------------------------------------------------------------------------
    public RadioGroup()
    {
      InitializeComponent();
    }

    //------------------------------------------------------------------------
    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    [Localizable(false)]
    void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
  }

  //------------------------------------------------------------------------
  public class GroupItem : IGroupItem
  {
    /// <summary>
    /// Each instance is a distinct item, since the converter compares references and not names.
    /// </summary>
    public GroupItem(string name)
    {
      Name = name;
    }

    //------------------------------------------------------------------------
    public string Name { get; private set; }
  }

  //------------------------------------------------------------------------
  public class RadioGroupConverter : IValueConverter
  {
    static RadioGroupConverter _instance;
    public static RadioGroupConverter Instance
    {
      // Created on first access and then shared by every button's binding; it keeps no state.
      get { return _instance ?? (_instance = new RadioGroupConverter()); }
    }

    //------------------------------------------------------------------------
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Reference equality: two GroupItem objects with the same Name still count as different. A
      // null SelectedValue leaves every button unchecked.
      return value == parameter;
    }

    //------------------------------------------------------------------------
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only the button being checked writes its item; a button being unchecked returns DoNothing,
      // so it cannot clear the value just set by the new one.
      return ((bool)value) ? parameter : Binding.DoNothing;
    }
  }
}
