using System;

namespace Welnovel.Analytic3
{
    /// <summary>
    /// Binary serialization keeps these options by field, so renaming these auto-properties breaks
    /// previously saved data.
    /// </summary>
    [Serializable]
    public class ProcessBySampleParams
    {
        public bool CopyUserFields { get; set; }

        public bool CopyUserFieldsValues { get; set; }

        public bool CopyPassport { get; set; }

        public bool CopyVolumeWithDilution { get; set; }

        public bool CopyComponents { get; set; }

        public bool CopyPurpose { get; set; }

        public bool GraduationAccumulation { get; set; }

        public bool CopyProcess { get; set; }

        public bool CopyCache { get; set; }

        /// <summary>
        /// Копировать только концетрации и Apex 
        /// </summary>
        public bool CopyOnlyConcentration { get; set; }

        /// <summary>
        /// Обнулять концентрации
        /// </summary>
        public bool ZeroConcentration { get; set; }

        public bool StoreUserCorrectedPeakMark { get; set; }

        /// <summary>
        /// запоминать концентрации из СО
        /// </summary>
        public bool SaveStandartConcentration { get; set; }
        /// <summary>
        /// Очищать выходы из каналов для проб
        /// </summary>
        public bool ClearChannelSamples { get; set; }

        /// <summary>
        /// Добавлять ссылку на пробу 
        /// </summary>
        public bool SaveLink { get; set; }

        public bool UseClone { get; set; }

        public bool IsStandart { get; set; }

        public ProcessBySampleParams()
        {
        }
    }
}
