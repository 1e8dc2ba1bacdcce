using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.Pal
{
    public class PalConfig : BaseASConfig
    {
        /// <summary>
        /// Both temperatures start at 60, inside the 20 to 150 syringe range.
        /// </summary>
        private double _syringeTemp = 60;
        private double _thermostatTemp = 60;
        #region cnt
        public PalConfig()
            : base(Syringes.CreateEmpty())
        {
        }
        #endregion

        #region Properties
        public double MinTemp
        {
            get { return 20; }
        }

        public double MaxSyringeTemp
        {
            get { return 150; }
        }

        public double MaxThermostatTemp
        {
            // The thermostat allows up to 170.
            get { return 170; }
        }

        public double SyringeTemp
        {
            get { return _syringeTemp; }
            // Values are checked against MinTemp and MaxSyringeTemp, so the allowed range is 20 to
            // 150.
            set { SetProperty(ref _syringeTemp, value, "SyringeTemp", MinTemp, MaxSyringeTemp); }
        }
        #endregion
    }
}
