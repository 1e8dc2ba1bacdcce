using System;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.MSDCompare;

namespace Welnovel.Analytic31.MSDCompare.SettingsEdit
{
    /// <summary>
    /// Реализация интерфейса редактора параметров расчета панели работы с расчетом СПВД
    /// </summary>
    public class MSDCompareSettingsEditor : IExtensionSettingsEditor 
    {
        private MSDCompareSettingsEditControl _settingsEditControl;

        /// <summary>
        /// Метод вызывается при открытии созданной вкладки, может быть вызван дополнительно 
        /// </summary>
        public void Refresh()
        {
        }

        /// <summary>
        /// Инициализированный ранее контрол для доступа к параметрам расчета
        /// </summary>
        public MSDCompareSettingsEditControl SettingsEditControl
        {
            // The control is created on first access and cached, so View, GetSettingsEditControl
            // and RegisterIn all act on the same instance, and any of them may be the one that
            // creates it.
            get { return _settingsEditControl ?? (_settingsEditControl = CreateSettingsEdit()); }
        }

        /// <summary>
        /// Создать редактор параметров
        /// </summary>
        /// <returns>Редактор параметров расчета</returns>
        private MSDCompareSettingsEditControl CreateSettingsEdit()
        {
            var editor = new MSDCompareSettingsEditControl();
            // Events raised by the control are re-raised to this editor's subscribers. The handler
            // is read once into a local so the null check and the call use the same delegate.
            editor.DataValidChanged += (b) => { var handler = DataValidChanged; if (handler != null) handler(b); };
            return editor;
        }
        /// <summary>
        /// Id расчета
        /// </summary>
        public string IdCalculation
        {
            // Fixed calculation identifier. It is returned as a constant string, so changing it
            // changes how this calculation is identified.
            get { return "Welnovel.Analytic31.MSDCompare"; }
        }

        /// <summary>
        /// Представление
        /// </summary>
		public IAnalytic31View View { get { return SettingsEditControl.View; } set { SettingsEditControl.View = value; } }

        /// <summary>
        /// Получить контрол редактора параметров
        /// </summary>
        /// <returns></returns>
        public object GetSettingsEditControl()
        {
            return SettingsEditControl;
        }

        /// <summary>
        /// Событие изменения валидности параметров
        /// </summary>
        public event Action<bool> DataValidChanged;

        /// <summary>
        /// Зарегистрировать параметры
        /// </summary>
        /// <param name="storage">Хранилище</param>
        public void RegisterIn(UniversalStorage storage)
        {
            // Goes through the property, so registering before the control is shown still creates
            // the control first.
            SettingsEditControl.RegisterIn(storage);
        }
    }
}
