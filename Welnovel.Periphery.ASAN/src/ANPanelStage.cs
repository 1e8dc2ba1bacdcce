using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASAN.Properties;

namespace Welnovel.Periphery.ASAN
{
    /// <summary>
    /// Отбор пробы
    /// </summary>
    public class ANPanelStage : BasePropertyChanged, IPanelStage
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ANPanelStage"/>
        /// </summary>
        public ANPanelStage(ANSettings settings, PanelStageType stageType)
        {
            Settings = settings;
            // The id joins the plug-in name and the stage type, so each stage type has a distinct
            // id within this plug-in.
            StageId = "Welnovel.Periphery.ASAN_" + stageType;
        }

        #region Свойства интерфейса

        /// <summary>
        /// Получает имя этапа
        /// </summary>
        public string Name { get { return Resources.ANPanelStage_Name_Отбор_пробы; } }

        private string _status;
        /// <summary>
        /// Получает/устанавливает текущее состояние этапа
        /// </summary>
        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value, "Status"); }
        }

        #endregion

        /// <summary>
        /// Получает/устанавливает настройки этапа
        /// </summary>
        public ANSettings Settings { get; set; }

        /// <summary>
        /// Получает/устанавливает результат компиляции этапа
        /// </summary>
        public CompileResult CompileResult { get; set; }

        /// <summary>
        /// Получает/устанавливает колличество использованных виал
        /// </summary>
        public int VialNumber { get; set; }

        /// <summary>
        /// Номер начального канала при запуске. Номер виалы равен StartChannel+1
        /// </summary>
        public int StartChannel { get; set; }

        /// <summary>
        /// Имя методики
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// Имя этапа
        /// </summary>
        public string StageId { get; set; }
    }
}
