/*
 * Exposes GroupProcessSE as the settings editor of the group processing calculation, creating that
 * control on first access and reusing it. View, storage registration and validity changes all pass
 * through to that one control, so touching any of them creates it.
 */
using System;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Calculation;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit.NewGroupProcessing
{
    public class ExtensionSettingsEditor : IExtensionSettingsEditor
    {
        private GroupProcessSE _groupProcessSE;
        public void Refresh()
        {
        }

        public GroupProcessSE  GroupProcessSE
        {
            get { return _groupProcessSE ?? (_groupProcessSE = CreateSettingsEdit()); }
        }

        private GroupProcessSE CreateSettingsEdit()
        {
            var se = new GroupProcessSE();
            // The handler is read when the event fires, so subscribers added to this editor after
            // the control exists still receive validity changes.
            se.DataValidChanged += b => { var h = DataValidChanged; if (h != null) h(b); };
            return se;
        }

        #region IControl members

        public string IdCalculation
        {
            // Same calculation id that GroupProcessSE uses in its storage keys.
            get { return "Welnovel.Analytic31.Calculation.GroupProcessing"; }
        }

        public IAnalytic31View View
        {
            get { return GroupProcessSE.View; }
            set { GroupProcessSE.View = value; }
        }

        public void RegisterIn(UniversalStorage storage)
        {
            GroupProcessSE.RegisterIn(storage);
        }

       

        #endregion


        #region IExtensionSettingsEditor additional

        public object GetSettingsEditControl()
        {
            return GroupProcessSE;
        }

        #endregion

        public event Action<bool> DataValidChanged;
    }
}
