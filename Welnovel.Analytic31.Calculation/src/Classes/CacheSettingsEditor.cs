/*
 * Stands in for a calculation's settings editor, loading the type named in SettingsTypeName from
 * FileNameSettingsEdit on first use. IdCalculation comes from the cached metadata, and the other
 * members forward to the loaded editor. The editor's DataValidChanged is relayed to this proxy's
 * subscribers once OnInit wires it up.
 */
using System;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public class CacheSettingsEditor : CacheBase<IExtensionSettingsEditor> , IExtensionSettingsEditor, IExtensionPlannerSettingsEditor, IPartCalcViewer
    {
        private readonly ExtensionCache _cache;

        public CacheSettingsEditor(ExtensionCache cache)
            : base(cache.FileNameSettingsEdit)
        {
            _cache = cache;
        }

        protected override bool Check(Type type)
        {
            return type.FullName == _cache.SettingsTypeName;
        }

        protected override void OnInit()
        {

            var instance = Instance;

            if (instance == null)
                return;

            instance.DataValidChanged += InstanceDataValidChanged;
        }

        private void InstanceDataValidChanged(bool obj)
        {
            var change = DataValidChanged;

            if (change != null)
                change(obj);
        }

        public void Refresh()
        {
            Instance.Refresh();
        }


        public string IdCalculation { get { return _cache.Id; } }
        /// <summary>
        /// Both reading and setting View load the editor.
        /// </summary>
        public IAnalytic31View View { get { return Instance.View; } set { Instance.View = value; } }

        public void RegisterIn(UniversalStorage storage)
        {
            Instance.RegisterIn(storage);
        }

        public object GetSettingsEditControl()
        {
            return Instance.GetSettingsEditControl();
        }

        public event Action<bool> DataValidChanged;

        public void SetPartCalc(object partCalc)
        {
            // If the loaded editor does not implement IPartCalcViewer, this call does nothing.
            if (!(Instance is IPartCalcViewer))
                return;

            (Instance as IPartCalcViewer).SetPartCalc(partCalc);

        }


        public object GetPlannerSettingsEditControl()
        {
            // Returns null when the loaded editor does not implement the planner settings editor
            // interface.
            return !(Instance is IExtensionPlannerSettingsEditor) ? null : (Instance as IExtensionPlannerSettingsEditor).GetPlannerSettingsEditControl();
        }
    }
}
