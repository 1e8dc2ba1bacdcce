/*
 * Grid column whose display cells are the settings control that the editor plugin for each row's
 * parameter type returns. The new-item row, items that aren't ModBusParam, and types with no
 * plugin get an empty TextBlock, and editing uses the base text column's element.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Binding = System.Windows.Data.Binding;
using CollectionView = System.Windows.Data.CollectionView;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    public class ModBusParamColumn : DataGridTextColumn
    {
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return base.GenerateEditingElement(cell, dataItem);
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (dataItem == CollectionView.NewItemPlaceholder)
                return new TextBlock();

            var param = dataItem as ModBusParam;
            if (param == null)
                return new TextBlock();

            // Looked up by runtime type, so a subclass falls back to a plugin registered for its
            // base type.
            var manager = ModBusEditorPluginManager.Instance[param.GetType()];
            if (manager == null)
                return new TextBlock();

            return manager.GetSettingsControl();
        }
    }
}
