using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.ASAN
{
    /// <summary>
    /// Перечисление возможных методов выполнения режимов
    /// </summary>
    public enum ANRunStage
    {
        /// <summary>
        /// Прогрев частотного испарителя
        /// </summary>
        Heat = 1,
        /// <summary>
        /// Перемещение кюветы в термостат
        /// </summary>
        MoveVialToIncubator = 2,
        /// <summary>
        /// Перемешивание жидкостей
        /// </summary>
        LiquidMix = 3,
        /// <summary>
        /// Дувка перед реакцией
        /// </summary>
        BlowdownBefore = 4,
        /// <summary>
        /// Пробоотбор из термостата
        /// </summary>
        Sampling = 5,
        /// <summary>
        /// Ввод в КВМК
        /// </summary>
        Injection = 6,
        /// <summary>
        /// Перемещение кюветы из термостата
        /// </summary>
        MoveIncubatorToVial = 7,
        /// <summary>
        /// Промывка иглы
        /// </summary>
        WaterWash = 8,
        /// <summary>
        /// Дувка после реакции
        /// </summary>
        BlowdownAfter = 9
    }

    /// <summary>
    /// Перечисление кювет перемешивания
    /// </summary>
    public enum LiquidMixVials
    {
        /// <summary>
        /// Определить автоматически
        /// </summary>
        Auto = 1,
        /// <summary>
        /// Кювета 4
        /// </summary>
        Vial4 = 2,
        /// <summary>
        /// Кювета 5
        /// </summary>
        Vial5 = 3
    }

    /// <summary>
    /// Перечисление кювет-мест отбора для промывки.
    /// </summary>
    public enum WaterWashVials
    {
        /// <summary>
        /// Кювета 2
        /// </summary>
        Vial2 = 1,
        /// <summary>
        /// Кювета 3
        /// </summary>
        Vial3 = 2,
        /// <summary>
        /// Кюветы 2 и 3
        /// </summary>
        Vial23 = 3
    }

    /// <summary>
    /// Перечисление ошибок 3DU.
    /// </summary>
    public enum AS3DUError
    {
        /// <summary>
        /// NoError is zero, so a default or freshly cleared AS3DUError means no error. Every value
        /// is set explicitly, so renumbering a member changes the meaning of the stored integer
        /// code. Each member has a text whose resource key is AS3DUError_ followed by the member
        /// name, so renaming a member means renaming that resource too.
        /// </summary>
        NoError = 0,
        /// <summary>
        /// Codes one to five are the only members named Fatal.
        /// </summary>
        FatalNeedle = 1,
        FatalCarrTop = 2,
        FatalTouch = 3,
        FatalAxisX = 4,
        FatalAxisY = 5,
        /// <summary>
        /// No member has a value from six to nineteen, so casting such a code gives an unnamed
        /// value. From here on the values run without gaps up to forty-six.
        /// </summary>
        ErrASPos = 20,
        ErrVialUp = 21,
        ErrVialDown = 22,
        ErrWashAUp = 23,
        ErrWashADown = 24,
        ErrWasteUp = 25,
        ErrWasteDown = 26,
        ErrASIUp = 27,
        ErrASIDown = 28,
        ErrGHNotReady = 29,
        ErrTermUp = 30,
        ErrTermDown = 31,
        ErrTermProbeUp = 32,
        ErrTermProbeDown = 33,
        ErrSPMEUp = 34,
        ErrSPMEDown = 35,
        ErrShaker = 36,
        ErrOverHeatSyr = 37,
        ErrClosureSyr = 38,
        ErrFallSyr = 39,
        ErrOverHeatTerm = 40,
        ErrClosureTerm = 41,
        ErrFallTerm = 42,
        ErrArmUp = 43,
        ErrArmDown = 44,
        ErrSyrPosUp = 45,
        ErrSyrPosDown = 46
    }
}
