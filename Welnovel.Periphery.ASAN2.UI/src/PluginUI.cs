/*
 * Supplies the UI pieces of one peripheral plugin to its host panel. The constructor hands three
 * resource managers to Enums. The column list is the shared default columns followed by two
 * integer columns. The tab list is the default tabs with an HS configuration tab placed second and
 * a service tab placed last. ShowEditor then finds the method tab among those tabs and selects the
 * method held by the settings.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.ASHS.UI;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.ASService.UI;
using Welnovel.PeripheryPlugin.Common.UI;
using System.Windows.Data;

namespace Welnovel.Periphery.ASAN2.UI
{
   public class PluginUI : IPeripheralPluginUI, IPluginMetadata
   {
      public PluginUI()
      {
         Enums.AddResourceManager(Welnovel.Periphery.ASAN.Properties.Resources.ResourceManager);
         Enums.AddResourceManager(Welnovel.Periphery.ASCommon.Properties.Resources.ResourceManager);
         Enums.AddResourceManager(Welnovel.PeripheryPlugin.Common.Properties.Resources.ResourceManager);
      }

      /// <summary>
      ///    plugin id
      /// </summary>
      public string Id
      {
         // Also prefixes the column keys below, giving e.g.
         // "Welnovel.Periphery.ASAN2_EvaporatorNumber".
         get { return "Welnovel.Periphery.ASAN2"; }
      }

      #region Implementation of IPeripheralPluginUI

      /// <summary>
      ///    设备控制列的自定义内容
      /// </summary>
      /// <returns></returns>
      public IEnumerable<IColumnControl> GetColumnsControl()
      {
         // Lazy iterator: the default columns are yielded first, so the two extra columns always
         // come last.
         foreach (var c in ASControls.GetDefaultColumnControls(Id))
         {
            yield return c;
         }
         yield return ASColumnControls.GetIntColumnControl(Welnovel.PeripheryPlugin.Common.UI.Properties.Resources.ColumnControls_EvaporatorNumber, "EvaporatorNumber", Id + "_EvaporatorNumber", null);
         yield return ASColumnControls.GetIntColumnControl(Welnovel.Periphery.ASHS.Properties.Resources.IncubatorPosition, "IncubatorNumber", Id + "_IncubatorNumber", null);
      }

      /// <summary>
      ///    获取编辑窗口Tab的额外内容
      /// </summary>
      /// <returns></returns>
      public IEnumerable<ITabControl> GetTabControls()
      {
         // The defaults are copied into a new list, so the Insert and Add below change only this
         // list.
         var tabs = new List<ITabControl>(ASControls.GetDefaultTabControls(false));

         var hs_tab = new HSConfigEdit()
                         {
                            IsASANMode = true
                         };
         BindingOperations.SetBinding(hs_tab, HSConfigEdit.ConfigProperty, ASControls.ConfigBinding);
         ASControls.ApplyTabNameBinding(hs_tab, HSConfigEdit.TabNameProperty);
         // Insert at index 1 needs at least one default tab; with an empty list it throws
         // ArgumentOutOfRangeException.
         tabs.Insert(1, hs_tab);

         tabs.Add(new ServiceUI(DagType.ASAN));
         return tabs;
      }

      /// <summary>
      ///    设备编辑窗口（选中当前method）
      /// </summary>
      public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
      {
         // This returns before the cast, so a null tab list skips the settings type check
         // entirely.
         if (controls == null) return;
         // The direct cast throws if settings is not ANSettings; a null settings only fails when
         // config.Method is read.
         var config = (ANSettings)settings;
         // Only the first MethodEdit is used; with none present, nothing is selected.
         var method = controls.FirstOrDefault(a => a is MethodEdit) as MethodEdit;
         if (method != null)
            method.Select(config.Method);
      }

      #endregion
   }
}
