/*
 * Grid column that shows each parameter's value through the control returned by its editor
 * plugin's GetValaueControl. The new-item row, items that aren't ModBusParam, and types with no
 * plugin get a ValueControl built with Convert.ToString, and editing uses the base text column's
 * element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.ModBus.Slave.UI.Interfaces;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    public class ModBusValueColumn : DataGridTextColumn
    {
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return base.GenerateEditingElement(cell, dataItem);
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (dataItem == CollectionView.NewItemPlaceholder)
                return GetDefaultControl();

            var param = dataItem as ModBusParam;
            if (param == null)
                return GetDefaultControl();

            var manager = ModBusEditorPluginManager.Instance[param.GetType()];
            if (manager == null)
                return GetDefaultControl();

            return manager.GetValaueControl();
        }


        private FrameworkElement GetDefaultControl()
        {
            // Each fallback cell gets its own new control.
            return new ValueControl(Convert.ToString);
        }
    }
}
