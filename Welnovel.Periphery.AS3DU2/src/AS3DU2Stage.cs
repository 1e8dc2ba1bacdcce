using Welnovel.Periphery.AS3DU;

using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS3DU2
{
    /// <summary>
    /// Этап выполнения методики в автосемплере 3DU 2.
    /// </summary>
    public class AS3DU2Stage : PanelStage
    {
        /// <summary>
        /// Инициализирует новый объект для 
        /// выполнения этапа определенного типа.
        /// </summary>
        /// <param name="settings">Настройки плагина.</param>
        /// <param name="stageType">Тип этапа.</param>
        public AS3DU2Stage(AS3DUSettings settings, PanelStageType stageType)
            : base(string.Format("{0}_{1}", Plugin.ID, stageType))
        {            
            // The stage id passed to the base is built from the plugin id and the stage type, e.g.
            // "Welnovel.Periphery.AS3DU2_" followed by the type name, so stages of different types
            // get different ids.
            Settings = settings;            
            // The display name is taken from the AS3DU resources, so every stage type shows the
            // same sample-input caption.
            Name = AS3DU.Properties.Resources.AS3DUDevice_SetupState_ввод_пробы;
        }

        /// <summary>
        /// Получает параметры конфигурирования плагина.
        /// </summary>
        public AS3DUSettings Settings { get; set; }

        /// <summary>
        /// Получает значение указывающее работает ли плагин в аппаратном режиме.
        /// </summary>
        public bool IsHardwareStart { get; set; }
    }
}
