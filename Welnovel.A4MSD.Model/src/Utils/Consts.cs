namespace Welnovel.A4MSD.Model.Utils
{
    /// <summary>
    /// Scan and mass limits. MaxAnalysLength is in minutes: 7 * 24 * 60 = 10080, one week.
    /// FastScanMaxLength is 0.00125 in the same unit as the other scan lengths, which its note
    /// gives as 1.25 ms. The fast-scan SIM width limit of 1 is ten times tighter than the normal
    /// limit of 10. MaxScanRate and MaxScanSpeed hold the same value.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Количество отсчетов на массу
        /// </summary>

        public const double SapmlesPerMass = 15.0;

        /// <summary>
        /// Минимальная масса
        /// </summary>
        public const double MinMass = 1;

        /// <summary>
        /// Максимальная масса
        /// </summary>
        public const double MaxMass = 1200;

        /// <summary>
        /// Минимальная масса в режиме ПЦИ
        /// </summary>
        public const double DefMinMass = 50;

        /// <summary>
        /// Максимальная масса в режиме ПЦИ
        /// </summary>
        public const double DefMaxMass = 300;

        /// <summary>
        /// Максимальная скорость сканирования
        /// </summary>
        public const double MaxScanRate = 20000;

        /// <summary>
        /// Максимальная длина скана (обычного)
        /// </summary>
        public const double MaxScanLength = 300;

        /// <summary>
        /// Максимальная длина скана (быстрого)
        /// </summary>
        public const double FastScanMaxLength = 0.00125; //1.25ms

        /// <summary>
        /// Минимальная длина скана
        /// </summary>
        public const double MinScanLength = 0;

        /// <summary>
        /// Длина скана по умолчанию
        /// </summary>
        public const double DefScanLength = 0.1;

        /// <summary>
        /// Максимальная ширина окна сим
        /// </summary>
        public const double MaxSimWidth = 10;

        /// <summary>
        /// Максимальная ширина окна сим (быстрого скана)
        /// </summary>
        public const double MaxFastSimWidth = 1;

        /// <summary>
        /// Минимальная ширина окна сим
        /// </summary>
        public const double MinSimWidth = 0.1;

        /// <summary>
        /// Ширина окна сим по умолчанию
        /// </summary>
        public const double DefSimWidth = 1;

        /// <summary>
        /// Максимальная скорость сканирования
        /// </summary>
        public const double MaxScanSpeed = 20000;

        /// <summary>
        /// Максимальная длина анализа (минут)
        /// </summary>
        public const double MaxAnalysLength = 7 * 24 * 60;
    }
}
