/*
 * Handles a pick from the position combo box. The chosen item's key is mapped to a numeric code
 * and stored as the Value of the command parameter behind the Parameter element. The item's
 * display text is then copied into TargetPosition.
 */
using System.Linq;
using System.Windows.Controls;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.Periphery.LAS2.UI.ComandControls
{
  public partial class PositionCommand
  {
    public PositionCommand()
    {
      InitializeComponent();
    }

    private void SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var comboBox = sender as ComboBox;
      // Selection changes made while the drop-down is closed are ignored, so only a pick from the
      // open list updates the parameter.
      if (comboBox == null || !comboBox.IsDropDownOpen)
      {
        return;
      }
      var selectedItem = e.AddedItems.OfType<Selectable>().FirstOrDefault();
      if (selectedItem == null)
      {
        return;
      }
      // Each code is formatted as a decimal string and parsed back below, so 0xEE becomes "238"
      // and then 238f. A key not listed leaves the string empty, TryParse fails, and the value
      // becomes 0.
      var value = "";
      switch (selectedItem.SelectValue)
      {
        case "SequenceVial":
          {
            value = $"{0x01}";
          }
          break;
        case "Position_Home":
          {
            value = $"{0x00}";
          }
          break;
        case "Position_Tap":
          {
            value = $"{0xEE}";
          }
          break;
        case "Position_WashingPort":
          {
            value = $"{0xE0}";
          }
          break;
        case "Mode_VialA":
          {
            value = $"{0xFA}";
          }
          break;
        case "Mode_VialB":
          {
            value = $"{0xFB}";
          }
          break;
        case "Mode_VialC":
          {
            value = $"{0xFC}";
          }
          break;
        case "Mode_VialD":
          {
            value = $"{0xFD}";
          }
          break;
      }
      float doubleValue;
      float.TryParse(value, out doubleValue);
      
      var data = Parameter.DataContext as AsModeCommandParameter;
      if (data != null)
      {
        data.Value = doubleValue;
      }
      // The sequence-vial choice clears the target text instead of showing its label.
      TargetPosition.Text = selectedItem.SelectValue == "SequenceVial" ?
        "" : selectedItem.DisplayValue;
    }
  }
}
