/*
 * A permanent stage for injecting the sample into the evaporator. It holds serialized warm-up
 * times before and after injection, the piston speed and the evaporator depth. Each value has a
 * default and bounds passed to SetProperty. It reports StageType.Blowdown, the same value used by
 * the blowdown stages.
 */
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    ///   Ввод пробы в испаритель
    /// </summary>
    [DataContract]
    public class InjectionHS : Stage
    {
        /// <summary>
        /// The default of 0 means no wait before injection unless it is set.
        /// </summary>
        private double _warmTimeBefore;

        private double _warmTimeAfter = 15;

        private double _speed = 20;

        /// <summary>
        /// The default of 26 equals the upper bound passed in the setter, so a new stage starts at
        /// the deepest allowed position.
        /// </summary>
        private int _evaporatorDepth = 26;

        public InjectionHS()
        {
            Title = Properties.Resources.Injection_Injection_Ввод_пробы_в_испаритель;
            IsPermanent = true;
        }

        /// <summary>
        ///   Время продувки перед вводом
        /// </summary>
        [DataMember]
        public double WarmTimeBefore
        {
            get { return _warmTimeBefore; }
            set { SetProperty(ref _warmTimeBefore, value, "WarmTimeBefore", 0, 600); }
        }

        /// <summary>
        ///   Время продувки после ввода
        /// </summary>
        [DataMember]
        public double WarmTimeAfter
        {
            get { return _warmTimeAfter; }
            set { SetProperty(ref _warmTimeAfter, value, "WarmTimeAfter", 0, 600); }
        }

        /// <summary>
        ///   Скоросnm подачи поршня шприца
        /// </summary>
        [DataMember]
        public double Speed
        {
            get { return _speed; }
            // The lower bound of 0.1 keeps the speed above zero, unlike the time bounds, which
            // start at 0.
            set { SetProperty(ref _speed, value, "Speed", 0.1, 1000); }
        }

        /// <summary>
        ///   Глубина погружения в испаритель
        /// </summary>
        [DataMember]
        public int EvaporatorDepth
        {
            get { return _evaporatorDepth; }
            set { SetProperty(ref _evaporatorDepth, value, "EvaporatorDepth", 0, 26); }
        }

        public override StageType StageType
        {
            get { return StageType.Blowdown; }
        }
    }
}
