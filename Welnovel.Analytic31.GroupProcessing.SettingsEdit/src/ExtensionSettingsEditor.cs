using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit
{
    /// <summary>
    /// Редактор параматров включения расчета в аналитику 3.1
    /// </summary>
    public class ExtensionSettingsEditor
    {
        /// <summary>
        /// Built on first use through the GroupProcessSettingsEdit property, so every member below
        /// works on the same control.
        /// </summary>
        private GroupProcessSettingsEdit _groupProcessSettingsEdit;

        public void Refresh()
        {
            GroupProcessSettingsEdit.Refresh();
        }
        /// <summary>
        /// Контрол редактирования параметров
        /// </summary>
        public GroupProcessSettingsEdit GroupProcessSettingsEdit
        {
            // The first access from any member creates the control and hooks its validity event.
            get { return _groupProcessSettingsEdit ?? (_groupProcessSettingsEdit = CreateSettingsEdit()); }
        }
        private GroupProcessSettingsEdit CreateSettingsEdit()
        {
            var result = new GroupProcessSettingsEdit();
            // The subscriber list is checked when the event is raised, so handlers added after
            // creation still receive it. The flag is the control's HaveErrors, which is true when
            // the settings passed the check.
            result.DataValidChanged += b => { if (DataValidChanged != null) DataValidChanged(b); };
            return result;
        }           

        /// <summary>
        /// Идентификатор расчета, для которого применяется данный редактор
        /// </summary>
        public string IdCalculation
        {
            // Also used as the key prefix for the column widths stored by
            // GroupProcessSettingsEdit.RegisterIn.
            get { return "Welnovel.Analytic31.Calculation.GroupProcessing"; }
        }

        public IAnalytic31View View
        {
            get { return GroupProcessSettingsEdit.View; }
            set
            {
                GroupProcessSettingsEdit.View = value;
            }
        }
       public  void RegisterIn(UniversalStorage storage)
        {
            GroupProcessSettingsEdit.RegisterIn(storage);            
        }

        /// <summary>
        /// Событие о том, что получили валидные настройки
        /// </summary>
        public event Action<bool> DataValidChanged;
        /// <summary>
        /// Возвращает контрол, используемый для редактирования параметров
        /// </summary>
        public object GetSettingsEditControl()
        {
            return GroupProcessSettingsEdit;
        }
    }
}
