using System.ComponentModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Свойства класса AsError
    /// </summary>
    public enum AsError
    {
        /// <summary>
        /// Нет ошибки
        /// </summary>
        [Description("Error_NoError")]
        NoError=0,
        
        /// <summary>
        /// Общая ошибка инициализации
        /// </summary>
        [Description("Error_Initialization")]
        InitError=1,
        
        /// <summary>
        /// Ошибка внешней иглы
        /// </summary>
        [Description("Error_ExternalNeedle")]
        ExternalNeedleError=2,
        
        /// <summary>
        /// Ошибка внутренней иглы
        /// </summary>
        [Description("Error_InternalNeedle")]
        InternalNeedleError=3,
        
        /// <summary>
        /// Ось Х
        /// </summary>
        [Description("Error_XAxis")]
        XAxisError=4,
        
        /// <summary>
        /// Ось У
        /// </summary>
        [Description("Error_YAxis")]
        YAxisError=5,
       
        /// <summary>
        /// Ошибка иглы шприца
        /// </summary>
        [Description("Error_Syringe")]
        SyringeError=6,
        
        /// <summary>
        /// Ошибка подключения крана
        /// </summary>
        [Description("Error_TapConnection")]
        TapError=7,
        
        /// <summary>
        /// Выбранный в данный момент режим работы не может быть запущен
        /// </summary>
        [Description("Error_Method")]
        MethodError=8,
        
        /// <summary>
        /// Ошибка позиции флакона для пробы
        /// </summary>
        [Description("Error_VialInterference")]
        VialPositionError=9,
        
        /// <summary>
        /// Проверьте наличие флакона для пробы
        /// </summary>
        [Description("Error_NoVial")]
        NoVialError=10,
        
        /// <summary>
        /// Ошибка позиции порта отработанной пробы
        /// </summary>
        [Description("Error_WashingPortInterference")]
        SinkPositionError=11,
        
        /// <summary>
        /// Проверьте наличие порта
        /// </summary>
        [Description("Error_NoWashingPort")]
        NoSinkError=12,
        
        /// <summary>
        /// Ошибка позиции порта ввода
        /// </summary>
        [Description("Error_TapInterference")]
        TapPositionError=13,
        
        /// <summary>
        /// Проверьте наличие порта ввода
        /// </summary>
        [Description("Error_NoTap")]
        NoTapError=14,
        
        /// <summary>
        /// Сшибка позиции флакона с растворителем
        /// </summary>
        [Description("Error_SolventInterference")]
        SolventPositionError=15,
        
        /// <summary>
        /// Проверьте наличие флакона с раствоителем
        /// </summary>
        [Description("Error_NoSolvent")]
        NoSolventError=16,
        
        /// <summary>
        /// Остановлено
        /// </summary>
        [Description("Common_Stop")]
        Stop = 240,

        /// <summary>
        /// Пауза
        /// </summary>
        [Description("Common_Pause")]
        Pause = 241,
    }
}
