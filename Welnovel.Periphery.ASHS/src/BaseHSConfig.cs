/*
 * Holds the headspace sampler settings on top of BaseASConfig: temperature and shaker values with
 * fixed bounds, two built-in syringes, and a syringe that can later be described by the sampler
 * itself. Each bounded setter passes its value, a change name and its min/max limits to
 * SetProperty. InitSyringeFromSampler takes a configuration frame read from the hardware. It keeps
 * that frame, marks the syringe as configurable and replaces Syringe with one built from the
 * frame's measurements.
 */
#define _LOGGERENABLE_
using System;
using System.Runtime.Serialization;
using Welnovel.Periphery.ASHS.Properties;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    public class BaseHSConfig : BaseASConfig
    {
        public const string SyringeTempStr = "SyringeTemp";
        public const string ThermostatTempStr = "ThermostatTemp";
        public const string PreheatingStr = "Preheating";
        private Boolean _hardwareStart;
        /// <summary>
        /// Both temperature defaults of 80 sit inside their ranges: 20..150 for the syringe and
        /// 20..170 for the thermostat.
        /// </summary>
        private Double _syringeTemp = 80;
        private Double _thermostatTemp = 80;
        private Boolean _useShaker = true;
        private Double _shakerTimeOn = 20;
        private Double _shakerTimeOff = 5;
        private Double _shakerFrequency = 550;
        private Boolean _preheating = true;
        private Boolean _useDeferredPrepare = true;

        /// <summary>
        /// The base constructor receives the two built-in syringes. CreateSyringes is static
        /// because it must run before this instance exists. PP3 and PP4 match the scale
        /// HSConfigCadr uses for NeedleStep and CarrStep (raw/10000), so 0.075 corresponds to a raw
        /// value of 750.
        /// </summary>
        public BaseHSConfig() : base(CreateSyringes())
        {
            PP3 = 0.075;
            PP4 = 0.075;
            PP5 = 76.3;
            PP6 = 18;
            PP7 = 77.27;

            MaxVialNumber = 42; // по умолчанию - 42.
        }

        public int CountWashVials { get; set; }

        #region Ограничения
        /// <summary>
        /// The limits are constants rather than settings, and both temperature setters share
        /// MinTemp as their lower bound.
        /// </summary>
        public Double MinTemp
        {
            get { return 20; }
        }

        public Double MaxSyringeTemp
        {
            get { return 150; }
        }

        public Double MaxThermostatTemp
        {
            get { return 170; }
        }
        #endregion

        #region Обработка HeadSpace
        [DataMember]
        public Double SyringeTemp
        {
            get { return _syringeTemp; }
            set
            {
                // The syringe temperature setter is given the range MinTemp..MaxSyringeTemp, that
                // is 20..150, together with the name constant.
                SetProperty(ref _syringeTemp, value, SyringeTempStr, MinTemp, MaxSyringeTemp);
            }
        }

        [DataMember]
        public Double ThermostatTemp
        {
            get { return _thermostatTemp; }
            set
            {
                // The thermostat temperature setter uses a wider upper bound than the syringe:
                // 20..170.
                SetProperty(ref _thermostatTemp, value, ThermostatTempStr, MinTemp, MaxThermostatTemp);
            }
        }

        public Boolean UseShaker
        {
            get { return _useShaker; }
            set { SetProperty(ref _useShaker, value); }
        }   

        /// <summary>
        /// ShakerTimeOn and ShakerTimeOff share this 0..600 range, so either phase can be zero.
        /// </summary>
        public Double MinShakerTime
        {
            get { return 0; }
        }

        public Double MaxShakerTime
        {
            get { return 600; }
        }   

        public Double ShakerTimeOn
        {
            get { return _shakerTimeOn; }
            set { SetProperty(ref _shakerTimeOn, value, @"ShakerTimeOn", MinShakerTime, MaxShakerTime); }
        }

        public Double ShakerTimeOff
        {
            get { return _shakerTimeOff; }
            set { SetProperty(ref _shakerTimeOff, value, @"ShakerTimeOff", MinShakerTime, MaxShakerTime); }
        }

        /// <summary>
        /// The frequency setter is bounded to 300..600, and the default of 550 lies inside that
        /// range.
        /// </summary>
        public Double MinShakerFrequency
        {
            get { return 300; }
        }

        public Double MaxShakerFrequency
        {
            get { return 600; }
        }

        public Double ShakerFrequency
        {
            get { return _shakerFrequency; }
            set { SetProperty(ref _shakerFrequency, value, @"ShakerFrequency", MinShakerFrequency, MaxShakerFrequency); }
        }

        [DataMember]
        public Boolean Preheating
        {
            get { return _preheating; }
            // Preheating is given a change name but no bounds, because it is a flag.
            set { SetProperty(ref _preheating, value, PreheatingStr); }
        }

        [DataMember]
        public Boolean HardwareStart
        {
            get { return _hardwareStart; }
            set
            {
                SetProperty(ref _hardwareStart, value);
            }
        }
        #endregion

        // ускоренная выборка пробирок
        [DataMember]
        public Boolean UseDeferredPrepare
        {
            get { return _useDeferredPrepare; }
            set { SetProperty(ref _useDeferredPrepare, value); }
        }

        /// <summary>
        /// The two syringes share scale length, needle length and upper washing. They differ only
        /// in name, fixed Guid string and MaxVolume (1.0 and 2.5).
        /// </summary>
        private static Syringes CreateSyringes()
        {
            var syringes = Syringes.CreateEmpty();
            syringes.Add(new Syringe {Name = Resources.BaseHSConfig_CreateSyringes__1_мл, Guid = @"{527081DE-F0F7-4113-BC12-3E3ADB48D99F}", MaxVolume = 1.0, ScaleLength = 60.0, NeedleLength = 43.0, IsUpWashingEnabled = true});
            syringes.Add(new Syringe {Name = Resources.BaseHSConfig_CreateSyringes__2_5_мл, Guid = @"{4EC2C47C-1D36-453C-B8CC-90914D461047}", MaxVolume = 2.5, ScaleLength = 60.0, NeedleLength = 43.0, IsUpWashingEnabled = true});
            return syringes;
        }

        /// <summary>
        /// Stays null until InitSyringeFromSampler receives a non-null frame.
        /// </summary>
        public HSConfigCadr HardConfig
        {
            get; 
            private set;
        }

        /// <summary>
        /// Set to true only by InitSyringeFromSampler, and nothing in this class sets it back to
        /// false.
        /// </summary>
        [DataMember]
        public Boolean ConfigurableSyringe
        {
            get; 
            private set;
        }

        /// <summary>
        /// A null frame returns before anything changes, so the previous Syringe and HardConfig
        /// stay in place. The frame's lengths and volume arrive already scaled by HSConfigCadr; for
        /// example, a raw volume of 25 becomes 2.5.
        /// </summary>
        public void InitSyringeFromSampler(HSConfigCadr hardConfig)
        {
            if (hardConfig == null) return;
            ConfigurableSyringe = true;
            HardConfig = hardConfig;
            var syringe = new Syringe
            {
                MaxVolume = hardConfig.SyringeVolume,
                ScaleLength = hardConfig.SyringeScaleLength,
                NeedleLength = hardConfig.NeedleLength,
                IsUpWashingEnabled = hardConfig.TopWashingSyringe,
                IsAirSyringe = hardConfig.SyringeType == 1
            };
            this.Syringe = syringe;
        }
    }
}
