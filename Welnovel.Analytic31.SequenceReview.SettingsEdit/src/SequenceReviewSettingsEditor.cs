/*
 * Exposes the sequence review settings control to the host as an extension settings editor with a
 * fixed calculation id. The control is created on first use and then reused. View, RegisterIn and
 * GetSettingsEditControl all go through that single instance. The control's DataValidChanged is
 * relayed to this editor's own event.
 */
using System;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.SequenceReview.SettingsEdit
{
    public class SequenceReviewSettingsEditor : IExtensionSettingsEditor, IControl
    {
        public void Refresh()
        {
        }

        public SequenceReviewSettingsEditControl SettingsEditControl
        {
            get
            {
                // Because creation is lazy, reading or setting View also creates the control.
                return _settingsEditControl ?? (_settingsEditControl = CreateSettingsEdit());
            }
        }

        private SequenceReviewSettingsEditControl CreateSettingsEdit()
        {
            var result = new SequenceReviewSettingsEditControl();
            // Subscribers are checked when the event is raised, so handlers added to this editor
            // after the control exists still receive the relay.
            result.DataValidChanged += (b => { if (DataValidChanged != null) DataValidChanged(b); });

            return result;
        }

        private SequenceReviewSettingsEditControl _settingsEditControl = null;

        public string IdCalculation
        {
            get { return "Welnovel.Analytic31.SequenceReview"; }
        }

        public IAnalytic31View View
        {
            get
            {
                return SettingsEditControl.View;
            }

            set
            {
                SettingsEditControl.View = value;
            }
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
    }
}
