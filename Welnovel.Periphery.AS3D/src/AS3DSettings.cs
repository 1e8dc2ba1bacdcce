/*
 * Holds the settings for one device and saves its mode state as one '|'-separated string of four
 * fields: method ID, sample preparation ID, VialNumber2 and EvaporatorNumber. SetModeState splits
 * that string and passes each part to its own Update method. The two numeric fields are parsed
 * leniently, so bad text falls back to a default instead of throwing.
 */
using System;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS3D
{
    public class AS3DSettings : ASSettingsBase<AS3DMethod, AS3DSamplePreparation, AS3DConfig>
    {
        public const string EvaporatorNumberStr = "EvaporatorNumber";

        public AS3DSettings(
            ASMethodStorage<AS3DMethod> storage,
            ASMethodStorage<AS3DSamplePreparation> spStorage)
            : base(storage, spStorage)
        {
        }

        private int _vialNumber2 = 1;
        public int VialNumber2
        {
                get { return _vialNumber2; }
                set { _vialNumber2 = value; }
        }

        private int _evaporatorNumber = 1;
        public int EvaporatorNumber
        {
                get { return _evaporatorNumber; }
                set { SetProperty(ref _evaporatorNumber, value,EvaporatorNumberStr); }
        }

        protected override string GetModeState()
        {
            return MethoId + '|' + SamplePreparationId + '|' + VialNumber2 + '|' + EvaporatorNumber;
        }

        /// <summary>
        /// Parts are applied by position, in the same order GetModeState writes them. Changing one
        /// order without the other would shift every field into the wrong setting.
        /// </summary>
        protected override void SetModeState(string value)
        {
            var v = base.Parse(value, 4);
            UpdateMethod(v[0]);
            UpdateSamplePreparation(v[1]);
            UpdateVialNumber2(v[2]);
            UpdateEvaporatorNumber(v[3]);
        }

        protected void UpdateVialNumber2(string value)
        {
            VialNumber2 = GetIntParameterValue(value, 1, 1);
        }

        protected void UpdateEvaporatorNumber(string value)
        {
            EvaporatorNumber = GetIntParameterValue(value, 1, 1);
        }

        /// <summary>
        /// Returns defValue for null, empty or unparsable text, including numbers beyond the Int32
        /// range, and otherwise raises the parsed value to at least minValue. With 1 and 1: "5"
        /// gives 5, "0" and "-3" give 1, and "abc" gives 1.
        /// </summary>
        private int GetIntParameterValue(string value, int defValue, int minValue)
        {
            if (string.IsNullOrEmpty(value))
                return defValue;

            int v;
            if (Int32.TryParse(value, out v))
                return Math.Max(minValue, v);

            return defValue;
        }
    }
}
