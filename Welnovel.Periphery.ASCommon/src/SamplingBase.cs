/*
 * Common base of the sampling stages. It fixes the stage type to Sampling, marks the stage
 * permanent and gives it a resource title. It also holds speed, delay and volume as data-contract
 * properties, each set through SetProperty with its name constant.
 */
using System;
using System.Runtime.Serialization;

using Welnovel.PeripheryPlugin.Common;

using Welnovel.Periphery.ASCommon.Properties;

namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Этап пробы
    /// </summary>
    public abstract class SamplingBase : Stage
    {
        #region SpeedStr

        /// <summary>
        /// The name constants are passed to SetProperty as notification names; SamplingSandwich
        /// compares incoming notifications with VolumeStr, so each constant must match its property
        /// name.
        /// </summary>
        public const String SpeedStr = "Speed";
        /// <summary>
        /// New stages start with speed 1; volume also starts at 1, and delay at 0.
        /// </summary>
        private int _speed = 1;

        /// <summary>
        /// Скорость
        /// </summary>
        [DataMember]
        [PropertyOrder(15)]
        public int Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value, SpeedStr); }
        }

        #endregion

        #region DelayStr

        public const String DelayStr = "Delay";
        private Double _delay;
        /// <summary>
        /// Задержка после промывки (секунды)
        /// </summary>
        [DataMember]
        [PropertyOrder(20)]
        public Double Delay
        {
            get { return _delay; }
            // Unlike Sampling.Count, no bounds are passed here.
            set { SetProperty(ref _delay, value, DelayStr); }
        }

        #endregion

        #region VolumeStr

        public const String VolumeStr = "Volume";

        /// <summary>
        /// Объем пробы отбираемый в шприц (микролитры)
        /// </summary>
        private Double _volume = 1;


        /// <summary>
        /// Объем пробы отбираемый в шприц (микролитры)
        /// </summary>
        [DataMember, PropertyOrder(30)]
        public Double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value, VolumeStr); }
        }

        #endregion

        protected SamplingBase()
        {
            Title = Resources.SamplingBase_SamplingBase_Отбор_пробы;
            IsPermanent = true;
        }

        /// <summary>
        /// Тип Этапа: Отбор пробы
        /// </summary>
        public override StageType StageType
        {
            get { return StageType.Sampling; }
        }
    }
}
