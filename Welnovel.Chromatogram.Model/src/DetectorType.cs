using System.Collections.Generic;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Типы детекторов
    /// </summary>
    public static class DetectorType
    {
        /// <summary>
        /// Пламенно-ионизационный детектор (FID)
        /// </summary>
        public const string Fid = "FID";

        /// <summary>
        /// Азотно-фосфорный детектор (NPD)
        /// </summary>
        public const string Npd = "NPD";

        /// <summary>
        /// Фотоионизационный детектор (PID)
        /// </summary>
        public const string Pid = "PID";

        /// <summary>
        /// Пламенно-фотометрический детектор (FPD)
        /// </summary>
        public const string Fpd = "FPD";

        /// <summary>
        /// Детектор электронного захвата (ECD)
        /// </summary>
        public const string Ecd = "ECD";

        /// <summary>
        /// Детектор на основе измерения теплопроводности (TCD)
        /// </summary>
        public const string Tcd = "TCD";

        /// <summary>
        /// Детектор для общего анализа органических веществ (ADC)
        /// </summary>
        public const string Adc = "ADC";

        /// <summary>
        /// Импульсный разрядный детектор (PDD)
        /// </summary>
        public const string Pdd = "PDD";

        /// <summary>
        /// Детектор для анализа соединений с группировкой НН2 (CCD)
        /// </summary>
        public const string Ccd = "CCD";

        /// <summary>
        /// Детектор на основе разряда с ионизацией в потоке гелия (HID)
        /// </summary>
        public const string Hid = "HID";

        /// <summary>
        /// Масс-селективный детектор (MSD)
        /// </summary>
        public const string Msd = "MSD";

        /// <summary>
        /// Фотодиодный детектор (PDA)
        /// </summary>
        public const string Pda = "PDA";

        /// <summary>
        /// Детектор для газового хроматографа с хемилюминисцентным сжиганием (CLD)
        /// </summary>
        public const string Cld = "CLD";

        /// <summary>
        /// Импульсно-пламенный фотометрический детектор (PFPD)
        /// </summary>
        public const string Pfpd = "PFPD";

        /// <summary>
        /// Колекция всех доступных типов детекторов
        /// </summary>
        public static IEnumerable<string> Items
        {
            // The order here is the order in which the detector types are listed. Adding a
            // constant above without adding it here leaves it out of Items.
            get
            {
                yield return Fid;
                yield return Npd;
                yield return Pid;
                yield return Fpd;
                yield return Ecd;
                yield return Tcd;
                yield return Adc;
                yield return Pdd;
                yield return Ccd;
                yield return Hid;
                yield return Msd;
                yield return Pda;
                yield return Cld;
                yield return Pfpd;
            }
        }
    }
}
