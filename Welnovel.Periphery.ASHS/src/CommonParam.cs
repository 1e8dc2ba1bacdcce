/*
 * A permanent stage holding the two temperature setpoints shared by the method, one for the
 * syringe and one for the thermostat. Each defaults to 80 and is passed to SetProperty with a
 * lower bound of 20 and upper bounds of 150 and 170 respectively.
 */
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    ///   Общие параметры
    /// </summary>
    [DataContract]
    public class CommonParam : Stage
    {
        public const double MinTemp = 20;
        public const double MaxSyringeTemp = 150;
        public const double MaxThermostatTemp = 170;

        /// <summary>
        /// These are the property-name strings the setters hand to SetProperty. They are public so
        /// other code can refer to exactly the same names.
        /// </summary>
        public const string SyringeTempStr = "SyringeTemp";

        public const string ThermostatTempStr = "ThermostatTemp";

        private double _syringeTemp = 80;

        private double _thermostatTemp = 80;

        public CommonParam()
        {
            IsPermanent = true;
            Title = Properties.Resources.CommonStage_CommonStage_Общие_параметры;
        }

        [DataMember]
        public double SyringeTemp
        {
            get { return _syringeTemp; }
            set { SetProperty(ref _syringeTemp, value, SyringeTempStr, MinTemp, MaxSyringeTemp); }
        }

        [DataMember]
        public double ThermostatTemp
        {
            get { return _thermostatTemp; }
            set { SetProperty(ref _thermostatTemp, value, ThermostatTempStr, MinTemp, MaxThermostatTemp); }
        }
    }
}
