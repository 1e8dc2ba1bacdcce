using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.TDS.Classes
{
    /// <summary>
    /// Класс, представляющий собой этап тдсметода пробирки.
    /// </summary>
    public class TDSStage : ASStage
    {
        /// <summary>
        /// Минимальная температура трубы (в градусах Цельсия).
        /// </summary>
        public const double TubeMinTemp = 35;
        /// <summary>
        /// Максимальная температура трубы (в градусах Цельсия).
        /// </summary>
        public const double TubeMaxTemp = 425;
        /// <summary>
        /// Минимальная температура ловушки (в градусах Цельсия).
        /// </summary>
        public const double TrapMinTemp = -30;
        /// <summary>
        /// Максимальная температура ловушки (в градусах Цельсия).
        /// </summary>
        public const double TrapMaxTemp = 35;
        /// <summary>
        /// Минимальная температура линии (в градусах Цельсия).
        /// </summary>
        public const double LineMinTemp = 40;
        /// <summary>
        /// Максимальная температура линии (в градусах Цельсия).
        /// </summary>
        public const double LineMaxTemp = 350;
        /// <summary>
        /// Скорость газа носителя (в мл в минуту).
        /// </summary>
        public const double GasCarierMinRate = 0;
        /// <summary>
        /// Скорость газа носителя (в мл в минуту).
        /// </summary>
        public const double GasCarierMaxRate = 200;
        /// <summary>
        /// Минимальное время.
        /// </summary>
        public const double TimeMin = 0;
        /// <summary>
        /// Максимальное время.
        /// </summary>
        public const double TimeMax = 15;

        /// <summary>
        /// Concrete stages fill in their parameters using these limits.
        /// </summary>
        public TDSStage()
        {
        }
    }
}
