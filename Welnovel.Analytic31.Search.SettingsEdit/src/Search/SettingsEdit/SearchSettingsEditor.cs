/*
 * Adapts the search settings control to the host's editor, control and viewer interfaces. The
 * control is created lazily on first access to SettingsEditControl and then reused, so View,
 * RegisterIn, SetResult and SetPartCalc all forward to that one instance. The control's
 * DataValidChanged is relayed through this object's own event of the same name.
 */
using System;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Search.SettingsEdit
{
    public class SearchSettingsEditor : IExtensionSettingsEditorResult, IExtensionSettingsEditor, IControl, IPartCalcViewer
    {
        #region Implementation of IControl

        public void Refresh()
        {

        }

        private SearchSettingsEditControl _settingsEditControl;
        public SearchSettingsEditControl SettingsEditControl
        {
            get
            {
                // Whichever member touches this property first, even the View getter, creates the
                // control; after that, every call returns the same instance.
                return _settingsEditControl ?? (_settingsEditControl = CreateSettingsEdit());
            }
        }

        private SearchSettingsEditControl CreateSettingsEdit()
        {
            var control = new SearchSettingsEditControl();
            control.DataValidChanged += (b => 
            {
                // The editor's event is read each time the control raises it, so subscribers added
                // after the control was built still receive the notification.
                Action<bool> handler = DataValidChanged;
                if (handler != null) handler(b);
            });
            return control;
        }

        #endregion

        #region Implementation of IExtensionSettingsEditor

        public string IdCalculation
        {
            // A constant identifier, the same for every instance of this editor.
            get { return @"Welnovel.Analytic31.Search"; }
        }

        public IAnalytic31View View
        {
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

        #region Implementation of IPartCalcViewer

        public void SetResult(object result)
        {
            SettingsEditControl.SetResult(result);
        }

        public void SetPartCalc(object partCalc)
        {
            SettingsEditControl.SetPartCalc(partCalc);
        }

        #endregion
    }
}
