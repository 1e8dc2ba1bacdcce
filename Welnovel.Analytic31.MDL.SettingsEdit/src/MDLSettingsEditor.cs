/*
 * The MDL calculation's settings editor. It lazily builds one MDLSettingsEditControl, re-raises
 * that control's DataValidChanged through its own event, and passes View and RegisterIn through to
 * the control.
 */
using System;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.MDL.SettingsEdit
{
    public class MDLSettingsEditor : IExtensionSettingsEditor, IControl
    {
        public void Refresh()
        {
        }

        private MDLSettingsEditControl _settingsEditControl;
        public MDLSettingsEditControl SettingsEditControl
        {
            // Built on first access. View, GetSettingsEditControl and RegisterIn all go through
            // this property, so they share one control.
            get { return _settingsEditControl ?? (_settingsEditControl = CreateSettingsEdit()); }
        }

        private MDLSettingsEditControl CreateSettingsEdit()
        {
            var control = new MDLSettingsEditControl();
            control.DataValidChanged += b =>
            {
                // The editor's event is read when the control raises, so subscribers added after
                // the control was created still receive the notification.
                var handler = DataValidChanged;
                if (handler != null) handler(b);
            };
            return control;
        }

        #region Implementation of IExtensionSettingsEditor

        public string IdCalculation { get { return "Welnovel.Analytic31.MDL"; } }
        public IAnalytic31View View
        {
            // Reading or setting View creates the control if it does not exist yet.
            get { return SettingsEditControl.View; }
            set { SettingsEditControl.View = value; }
        }
        public object GetSettingsEditControl()
        {
            return SettingsEditControl;
        }

        public event Action<bool> DataValidChanged;

        public void RegisterIn(UniversalStorage storage)
        {
            SettingsEditControl.RegisterIn(storage);
        }

        #endregion
    }
}
