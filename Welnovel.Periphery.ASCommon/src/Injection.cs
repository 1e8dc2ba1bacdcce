using System;

using Welnovel.PeripheryPlugin.Common;

using System.Runtime.Serialization;

using Welnovel.Periphery.ASCommon.Properties;

namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Этап ввода пробы из места забора
    /// </summary>
    public class Injection : Stage
    {
        public Injection()
        {
            IsPermanent = true;

            // Injection is permanent like sampling, so every method keeps one of each.
            Title = Resources.Injection_Injection_Ввод_пробы_в_испаритель;
        }

        private Double _timeBefore;
        public const String TimeBeforeStr = "TimeBefore";
        /// <summary>
        /// Время до ввода (секунды)
        /// </summary>
        [DataMember, PropertyOrder(10)]
        public Double TimeBefore
        {
            get { return _timeBefore; }
            // Seconds, bounded to 0..600 by SetProperty.
            set { SetProperty(ref _timeBefore, value, TimeBeforeStr, 0, 600); }
        }


        private Double _timeAfter;
        public const String TimeAfterStr = "TimeAfter";
        /// <summary>
        /// Время после ввода (секунды)
        /// </summary>
        [DataMember, PropertyOrder(20)]
        public Double TimeAfter
        {
            get { return _timeAfter; }
            set { SetProperty(ref _timeAfter, value, TimeAfterStr, 0, 600); }
        }

        /// <summary>
        /// Скорость ввода
        /// </summary>
        private Int32 _speed = 1;

        /// <summary>
        /// Скорость ввода
        /// </summary>
        [DataMember, PropertyOrder(30)]
        public Int32 Speed
        {
            get { return _speed; }
            // Uses a literal name rather than a constant; it must stay "Speed" for serialisation
            // and bindings to match.
            set { SetProperty(ref _speed, value, "Speed"); }
        }

        /// <summary>
        /// Тип Этапа: Ввод пробы
        /// </summary>
        public override StageType StageType
        {
            get { return StageType.Injection; }
        }

    }
}
