/*
 * A permanent shaker stage holding a serialized on time, off time and frequency, which default to
 * 20, 5 and 550. Both times share the bounds 0 to 600 and the frequency is bounded 300 to 600 when
 * passed to SetProperty. The public constants let other code use the same limits and property
 * names.
 */
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    ///   Шэйкер
    /// </summary>
    [DataContract]
    public class ShakerParam : Stage
    {
        public const double MinShakerTime = 0;

        public const double MaxShakerTime = 600;

        public const string ShakerTimeOnStr = "ShakerTimeOn";

        public const string ShakerTimeOffStr = "ShakerTimeOff";

        public const double MinShakerFrequency = 300;

        public const double MaxShakerFrequency = 600;



        public const string ShakerFrequencyStr = "ShakerFrequency";


        private double _shakerTimeOn = 20;

        private double _shakerTimeOff = 5;

        /// <summary>
        /// The default of 550 lies within the 300 to 600 frequency bounds passed by the setter.
        /// </summary>
        private double _shakerFrequency = 550;

        public ShakerParam()
        {
            IsPermanent = true;
            Title = Properties.Resources.ShakerParam_ShakerParam_Шэйкер;
        }

        [DataMember]
        public double ShakerTimeOn
        {
            get { return _shakerTimeOn; }
            set { SetProperty(ref _shakerTimeOn, value, ShakerTimeOnStr, MinShakerTime, MaxShakerTime); }
        }

        [DataMember]
        public double ShakerTimeOff
        {
            get { return _shakerTimeOff; }
            set { SetProperty(ref _shakerTimeOff, value, ShakerTimeOffStr, MinShakerTime, MaxShakerTime); }
        }

        [DataMember]
        public double ShakerFrequency
        {
            get { return _shakerFrequency; }
            set { SetProperty(ref _shakerFrequency, value, ShakerFrequencyStr, MinShakerFrequency, MaxShakerFrequency); }
        }
    }
}
