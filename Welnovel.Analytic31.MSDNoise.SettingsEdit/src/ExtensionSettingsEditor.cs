using System;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Calculation;

namespace Welnovel.Analytic31.MSDNoise.SettingsEdit
{
	/// <summary>
	/// Выбор параметров расчета по хроматограмме           
	/// </summary>
	public class ExtensionSettingsEditor : IExtensionSettingsEditorResult, IExtensionSettingsEditor, IExtensionOverrideSmartReport
	{
        internal MSDNoiseSettingsEdit _settingsEdit;

		/// <summary>
		/// Обновление данных
		/// </summary>
		public void Refresh()
		{
			SettingsEdit.Refresh();
		}

        internal MSDNoiseSettingsEdit SettingsEdit
        {
            // Lazily created once; every member of this class goes through this property, so the
            // editor and its DataValidChanged forwarding exist before first use.
            get { return _settingsEdit ?? (_settingsEdit = CreateSettingsEdit()); }
        }

	    private MSDNoiseSettingsEdit CreateSettingsEdit()
	    {
            MSDNoiseSettingsEdit r = new MSDNoiseSettingsEdit();
            // Forwards the editor's validity flag to this class's subscribers; if nobody
            // subscribed, the event is dropped.
            r.DataValidChanged += (b) => { if (DataValidChanged != null) DataValidChanged(b); };
            return r;
	    }

	    /// <summary>
		/// Идентификатор расчета
		/// </summary>
		public string IdCalculation { get { return "Welnovel.Analytic31.MSDNoise"; } }

		/// <summary>
		/// Набор представлений для получения информации о параметрах расчета
		/// </summary>
		public IAnalytic31View View
		{
			get { return SettingsEdit.View; }
			// Both the settings editor and the smart-report control get the same view; the getter
			// reads it back only from the settings editor.
			set { SettingsEdit.View = value; SmartReportSettingsEditor.View = value; }
		}

		/// <summary>
		/// Регистация необходимых данных
		/// </summary>
		/// <param name="storage"></param>
		public void RegisterIn(UniversalStorage storage)
		{
            SettingsEdit.RegisterIn(storage);
		}

		/// <summary>
		/// Получение графического интерфейса
		/// </summary>
		/// <returns></returns>
		public object GetSettingsEditControl()
		{
            // Returns the same cached editor instance on every call, so the host always receives
            // one control.
            return SettingsEdit;
		}

		/// <summary>
		/// В параметр передается true в случае валидных данных для расчета, 
		/// false - если данные невалидны (формат, невалидные значения)
		/// </summary>
		public event Action<bool> DataValidChanged;

        private MSDNoiseReport _smartReportSettingsEditor;

	    public MSDNoiseReport SmartReportSettingsEditor
	    {
            // Lazily created and cached, so the View setter and GetSmartReportEditControl act on
            // the same report control.
            get { return _smartReportSettingsEditor ?? (_smartReportSettingsEditor = new MSDNoiseReport()); }
	    }

	    #region IExtensionOverrideSmartReport

	    /// <summary>
		/// Получить гуй smart-отчета
		/// </summary>
		/// <returns></returns>
		public object GetSmartReportEditControl()
		{
			return SmartReportSettingsEditor;
		}

        /// <summary>
        /// Установить результат расчета
        /// </summary>
        /// <param name="result"></param>
        public void SetResult(object result)
        {
            // The result goes to the settings editor only; the smart-report control does not
            // receive it.
            SettingsEdit.SetResult(result);
        }
        
        #endregion
	}
}
