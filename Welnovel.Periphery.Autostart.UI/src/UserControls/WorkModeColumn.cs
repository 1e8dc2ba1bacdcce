/*
 * Describes the work-mode column: a header taken from localized resources, a fixed identifier, and
 * factories for its view and editor controls.
 */
using System.Windows;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Periphery.Autostart.UI.Properties;

namespace Welnovel.Periphery.Autostart.UI.UserControls
{
    public class WorkModeColumn : IColumnControl
    {
        public string Name
        {
            get { return Resources.WorkMode; }
        }

        public FrameworkElement Control
        {
            // Each read builds a new control instance, so every caller gets its own element rather
            // than a shared one.
            get { return new WorkModeColumnViewControl(); }
        }

        /// <summary>
        ///     Возвращает контрол для редактирования характеристики
        /// </summary>
        public FrameworkElement EditingControl
        {
            get { return new WorkModeEditorControl(); }
        }

        public string Id
        {
            get { return "{c6d6b9ff-147e-463a-a8d4-840cd9daded3}"; }
        }
    }
}
