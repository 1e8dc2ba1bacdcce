/*
 * Provides the UI for the ASAN peripheral plugin. The constructor registers resource managers.
 * GetTabControls pairs the default method tab with an ANConfigEdit whose config and caption are
 * bound through ASControls helpers. GetColumnsControl yields the default columns for this plugin's
 * Id, then one integer column built by GetIntColumnControl through GetColumnControl. ShowEditor
 * casts the settings to ANSettings and selects their method in the method tab.
 */
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.PeripheryPlugin.Common.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ASControls = Welnovel.PeripheryPlugin.Common.UI.ASControls;

namespace Welnovel.Periphery.ASAN.UI
{
  public class PluginUI : IPeripheralPluginUI, IPluginMetadata
  {
    public PluginUI()
    {
      // The three resource managers are registered with Enums when the plugin object is created,
      // before any of its controls are built.
      Welnovel.Controls.Common.Enums.AddResourceManager(Welnovel.Periphery.ASAN.Properties.Resources.ResourceManager);
      Welnovel.Controls.Common.Enums.AddResourceManager(Welnovel.Periphery.ASCommon.Properties.Resources.ResourceManager);
      Welnovel.Controls.Common.Enums.AddResourceManager(Welnovel.PeripheryPlugin.Common.Properties.Resources.ResourceManager);
    }

    public string Id
    {
      get { return "Welnovel.Periphery.ASAN"; }
    }

    public IEnumerable<ITabControl> GetTabControls()
    {
      var result = new List<ITabControl>()
      {
        ASControls.GetDefaultMethodEdit(),
      };

      var configEdit = new ANConfigEdit();
      BindingOperations.SetBinding(configEdit, ANConfigEdit.ConfigProperty, ASControls.ConfigBinding);
      ASControls.ApplyTabNameBinding(configEdit, ANConfigEdit.TabNameProperty);
      result.Add(configEdit);

      return result;
    }

    public IEnumerable<IColumnControl> GetColumnsControl()
    {
      foreach (var column in ASControls.GetDefaultColumnControls(Id))
      {
        yield return column;
      }

      // The column id is prefixed with the plugin Id, e.g.
      // "Welnovel.Periphery.ASAN_EvaporatorNumber", to keep it distinct from other plugins'
      // columns.
      yield return GetIntColumnControl(Properties.Resources.PluginUI_GetColumnsControl_Номер_испарителя,
        "EvaporatorNumber", Id + "_EvaporatorNumber");
    }

    IColumnControl GetIntColumnControl(string name, string path, string id)
    {
      return GetColumnControl(name, path, new Controls.Common.IntTextBlock(),
        Controls.Common.FormatedTextBlock<int>.ValueProperty,
        new Controls.Common.IntTextBox(),
        Controls.Common.DigitTextBox<int>.ValueProperty, id);
    }

    IColumnControl GetColumnControl(string name, string path, FrameworkElement readObj, DependencyProperty readProp,
      FrameworkElement writeObj, DependencyProperty writeProp, string id)
    {
      var result = new DefaultColumnControl()
      {
        Name = name,
        Id = id
      };
      // The display control and the editing control each get their own Binding to the same
      // PeripheralSettings path. The display is OneWay, and the editor is TwoWay so that edits are
      // written back.
      var binding = new Binding("PeripheralSettings." + path)
      {
        Mode = BindingMode.OneWay,
      };
      BindingOperations.SetBinding(readObj, readProp, binding);
      result.Control = readObj;

      binding = new Binding("PeripheralSettings." + path)
      {
        Mode = BindingMode.TwoWay,
      };
      BindingOperations.SetBinding(writeObj, writeProp, binding);

      result.EditingControl = writeObj;

      return result;
    }

    public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
    {
      // A null control list leaves nothing to update.
      if (controls == null)
        return;

      // This is a direct cast, so settings of any other type throw before the method tab is looked
      // up.
      var gsettings = (ANSettings)settings;

      // Only the first MethodEdit is updated. If there is none, the call does nothing.
      var mEdit = controls.FirstOrDefault(a => a is MethodEdit) as MethodEdit;
      if (mEdit != null)
        mEdit.Select(gsettings.Method);
    }
  }
}
