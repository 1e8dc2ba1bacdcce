/*
 * Holds the four pieces a grid column needs: a header, an id, the element shown for a row and the
 * element used while editing it. It is a plain settable container with no checks, and
 * GetDefaultColumnControls in ASControls fills it.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.PeripheryPlugin.Common.Properties;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    public class DefaultColumnControl : IColumnControl
    {
        #region Реализованные свойства

        /// <summary>
        /// Заголовок колонки
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Элемент управления отображения
        /// </summary>
        public FrameworkElement Control
        {
            // In the default column, this is a grid holding the method name and a red marker.
            get;
            set;
        }

        /// <summary>
        /// Выпадающий список для редактирования
        /// </summary>
        public FrameworkElement EditingControl
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор
        /// </summary>
        public string Id
        {
            get;
            set;
        }
        #endregion Реализованные свойства
    }
}
