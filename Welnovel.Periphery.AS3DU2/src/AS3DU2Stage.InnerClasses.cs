using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS3DU;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS3DU2
{
    /// <summary>
    /// Перечисление - Номера контрольных точек для отметки времени.
    /// </summary>
    internal enum MeasureStopwatch
    {
        /// <summary>
        /// Отбор.
        /// </summary>
        Sampling = 1,

        /// <summary>
        /// Промывка.
        /// </summary>
        Wash = 2,

        /// <summary>
        /// Перемещение в испаритель.
        /// </summary>
        MoveToEvaporator = 3,

        /// <summary>
        /// Прокол пробки.
        /// </summary>
        TouchVial = 4
    }
}
