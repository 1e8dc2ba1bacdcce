/*
 * Holds one run's settings for the autosampler pseudo-device: the evaporator number, a generated
 * Id and the vial count, besides the method choices kept by the base class. The mode state is
 * three '|'-separated parts (method, sample preparation, evaporator), which SetModeState reads
 * back by position in that same order.
 */
using System;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASAN
{
    /// <summary>
    /// Настройки/параметры анализа
    /// </summary>
    public class ANSettings : ASSettingsBase<ANMethod, ANMethod, ANConfig>
    {
        /// <summary>
        /// Имя свойства "EvaporatorNumber"
        /// </summary>
        public const string EvaporatorNumberStr = "EvaporatorNumber";

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ANSettings"/>
        /// </summary>
        public ANSettings(
            ASMethodStorage<ANMethod> methodStorage,
            ASMethodStorage<ANMethod> samplePreparationStorage)
            : base(methodStorage, samplePreparationStorage)
        {
            // 1 is also the value UpdateEvaporatorNumber falls back to.
            _evaporatorNumber = 1;
            // Each instance gets a new GUID, formatted with braces ("B").
            Id = Guid.NewGuid().ToString("B");
            VialNumber = 6;
        }

        /// <summary>
        /// Id псевдо-устройства
        /// </summary>
        public string Id { get; private set; }

        private int _evaporatorNumber;

        /// <summary>
        /// Номер испарителя
        /// </summary>
        public int EvaporatorNumber
        {
            get { return _evaporatorNumber; }
            set { SetProperty(ref _evaporatorNumber, value, EvaporatorNumberStr); }
        }

        /// <summary>
        /// Получить состояние режима Методика|ПП|Испаритель
        /// </summary>
        protected override string GetModeState()
        {
            // The order of the parts here must match the indexes used in SetModeState.
            return MethoId + '|' + SamplePreparationId + '|' + EvaporatorNumber;
        }

        /// <summary>
        /// Установить состояние режима Методика|ПП|Испаритель
        /// </summary>
        protected override void SetModeState(string value)
        {
            var parts = Parse(value, 3);
            UpdateMethod(parts[0]);
            UpdateSamplePreparation(parts[1]);
            UpdateEvaporatorNumber(parts[2]);
        }

        /// <summary>
        /// Empty, non-integer or below-1 text ends as 1: "3" gives 3, "0" and "-2" give Math.Max(1,
        /// …) = 1, and "x" fails TryParse and gives 1.
        /// </summary>
        void UpdateEvaporatorNumber(string value)
        {
            if (string.IsNullOrEmpty(value)) {
                EvaporatorNumber = 1;
            }
            int result;
            if (int.TryParse(value, out result)) {
                EvaporatorNumber = Math.Max(1, result);
            } else {
                EvaporatorNumber = 1;
            }
        }
    }
}
