/*
 * Adds two integer settings, VialNumber2 and EvaporatorNumber, to the generic settings base. Both
 * start at 1. They are saved and restored as part of one mode-state string. GetModeState writes
 * the method id, the sample preparation id and the two numbers, separated by '|'. SetModeState
 * takes four parts from Parse and hands each, in that same order, to an update method. The numeric
 * parts fall back to 1 when they are missing or unparseable, and are raised to 1 when lower.
 */
namespace Welnovel.Periphery.AS3DU
{
    using System;
    using Welnovel.Periphery.ASCommon;
    using Welnovel.Periphery.AS3D;
    using Welnovel.Periphery.AS2M;

    public class AS3DUSettingsBase<M, S> : ASSettingsBase<M, S, AS3DUConfig>
        where M : AS3DMethodBase<AS3DUConfig>, new()
        where S : AS2SamplePreparationBase<AS3DUConfig>, new()
    {
        public const string EvaporatorNumberStr = "EvaporatorNumber";

        private int _vialNumber2 = 1;
        private int _evaporatorNumber = 1;

        public AS3DUSettingsBase(ASMethodStorage<M> storage, ASMethodStorage<S> spStorage)
            : base(storage, spStorage) {}

        public int VialNumber2
        {
            get
            {
                return _vialNumber2;
            }

            set
            {
                _vialNumber2 = value;
            }
        }

        public int EvaporatorNumber
        {
            get
            {
                return _evaporatorNumber;
            }

            set
            {
                SetProperty(ref _evaporatorNumber, value, EvaporatorNumberStr);
            }
        }

        /// <summary>
        /// The field order here must match the positions SetModeState reads, or a restored state
        /// would put values into the wrong settings.
        /// </summary>
        protected override string GetModeState()
        {
            return MethoId + '|' + SamplePreparationId + '|' + VialNumber2 + '|' + EvaporatorNumber;
        }

        /// <summary>
        /// Values are applied by position: index 0 is the method, 1 the sample preparation, 2
        /// VialNumber2 and 3 EvaporatorNumber.
        /// </summary>
        protected override void SetModeState(string value)
        {
            string[] values = Parse(value, 4);

            UpdateMethod(values[0]);
            UpdateSamplePreparation(values[1]);
            UpdateVialNumber2(values[2]);
            UpdateEvaporatorNumber(values[3]);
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
        /// Returns defValue for null, empty or unparseable text, including numbers outside the int
        /// range. Otherwise it returns the parsed number, raised to minValue. With both set to 1:
        /// "7" gives 7, "0" and "-3" give 1, and "x" gives 1.
        /// </summary>
        private int GetIntParameterValue(string value, int defValue, int minValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defValue;
            }

            int res;
            if (int.TryParse(value, out res))
            { 
                return Math.Max(minValue, res);
            }

            return defValue;
        }
    }
}
