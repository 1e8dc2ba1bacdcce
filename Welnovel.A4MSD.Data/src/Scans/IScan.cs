using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.Data.Scans
{
    /// <summary>
    /// Скан
    /// </summary>
    public interface IScan : IScanDescription
    {
        /// <summary>
        /// Номер скана
        /// </summary>
        int Number { get; set; }

        /// <summary>
        /// Количество точек на единицу массы
        /// </summary>
        float SamplesPerMass { get; }
        /// <summary>
        /// Время начала скана
        /// </summary>
        float BeginTime { get; }

        /// <summary>
        /// Stored as a signed 16-bit value in the scan header.
        /// </summary>
        short NumScanInClassicMode { get; set; }

        /// <summary>
        /// Начало диапазона масс
        /// </summary>
        float StartMass { get; }
        /// <summary>
        /// Конец диапазона масс
        /// </summary>
        float EndMass { get; }

        /// <summary>
        /// Количество точек
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Массив значений интенсивностей сигнала
        /// </summary>
        float[] ArY { get; }
        /// <summary>
        /// Массив значений массового числа
        /// </summary>
        float[] ArX { get; }

        /// <summary>
        /// Значение массы для заданного индекса
        /// </summary>
        /// <param name="i">индекс элемента в массиве</param>
        float X(int i);

        /// <summary>
        /// Значение интенсивности сигнала для заданного индекса
        /// </summary>
        /// <param name="i">индекс элемента в массиве</param>
        float Y(int i);


        /// <summary>
        /// Получить индекс, масса в котором меньше или равна заданной
        /// </summary>
        int GetIndexByLowMass(double x);


        /// <summary>
        /// Size in bytes; the unit is given by the implementation.
        /// </summary>
        uint Size();
    }
}
