using System;
using Welnovel.PeripheryPlugin.Common;

using System.Runtime.Serialization;
using System.ComponentModel;

namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Этап пробы
    /// </summary>
    public class SamplingSandwich : SamplingBase
    {
        public SamplingSandwich()
        {
            // The base Volume setter only raises "Volume", so SumVolume is re-raised from this
            // handler to keep a bound total current.
            PropertyChanged += SamplingSandwichPropertyChanged;
        }

        private void SamplingSandwichPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VolumeStr)
                CallChangeSumVolume();
        }

        private Double _volumeUp = 1;
        public const String VolumeUpStr = "VolumeUp";
        /// <summary>
        /// Объем пробу входящий в сэндвич сверху
        /// </summary>
        [DataMember, PropertyOrder(25)]
        public Double VolumeUp
        {
            get { return _volumeUp; }
            set
            {
                SetProperty(ref _volumeUp, value, VolumeUpStr);
                // SumVolume has no setter, so every part that feeds the total must raise it by
                // hand.
                CallChangeSumVolume();
            }
        }


        #region VolumeDown

        public const String VolumeDownStr = "VolumeDown";

        private Double _volumeDown = 1;

        /// <summary>
        /// Объем пробы в сэндвиче Внизу
        /// </summary>
        [DataMember, PropertyOrder(35)]
        public Double VolumeDown
        {
            get { return _volumeDown; }
            set
            {
                SetProperty(ref _volumeDown, value, VolumeDownStr);
                CallChangeSumVolume();
            }
        }

        #endregion

        #region SumVolume

        public const String SumVolumeStr = "SumVolume";


        /// <summary>
        /// Суммарный объем упаковки сэндвича
        /// </summary>
        [Browsable(false)]
        public virtual Double SumVolume
        {
            // Example: Volume 1, VolumeDown 1, VolumeUp 1 gives 3. Derived classes add their own
            // layers on top of this sum.
            get { return Volume + VolumeDown + VolumeUp; }
        }

        protected void CallChangeSumVolume()
        {
            // Raises only the name; the value is read again from the getter, so the override chain
            // decides the total.
            OnPropertyChanged(SumVolumeStr);
        }
        #endregion

    }

    /// <summary>
    /// Базовый класс этапов с сэндвичем, в которых 2 разделительных пузыря
    /// </summary>
    public abstract class SamplingDoubleSandwich : SamplingSandwich
    {
        public const String VolumeMidStr = "VolumeMid";
        private Double _volumeMid = 1;

        /// <summary>
        /// Объем пробы в сэндвиче Посередине
        /// </summary>
        [DataMember,PropertyOrder(28)]
        public Double VolumeMid
        {
            get { return _volumeMid; }
            set
            {
                SetProperty(ref _volumeMid, value, VolumeMidStr);
                CallChangeSumVolume();
            }
        }

        /// <summary>
        /// Суммарный объем упаковки сэндвича
        /// </summary>
        [Browsable(false)]
        public override double SumVolume
        {
            // With all defaults of 1 the total is 4; the solvent variant adds SolventVolume on top
            // to give 5.
            get { return base.SumVolume + VolumeMid; }
        }

    }

    /// <summary>
    /// Этап пробы сандвич с растворителем
    /// </summary>
    public class SamplingSandwichWithSolvent : SamplingDoubleSandwich
    {
        #region SolventVial

        public const String SolventVialStr = "SolventVial";

        private SpecialVials _solventVial;
        /// <summary>
        /// Склянка с растворителем
        /// </summary>
        [DataMember, PropertyOrder(22)]
        public SpecialVials SolventVial
        {
            get { return _solventVial; }
            set { SetProperty(ref _solventVial, value, SolventVialStr); }
        }

        #endregion

        private Double _solventVolume = 1;
        public const String SolventVolumeStr = "SolventVolume";

        /// <summary>
        /// Объем Раствoрителя в сэндвиче (у)
        /// </summary>
        [DataMember, PropertyOrder(27)]
        public Double SolventVolume
        {
            get { return _solventVolume; }
            set 
            { 
                SetProperty(ref _solventVolume, value, SolventVolumeStr);
                CallChangeSumVolume();
            }
        }

        /// <summary>
        /// Only vials A and B are offered as a solvent source; replacing the array raises a change
        /// so bound lists refresh.
        /// </summary>
        private SpecialVials[] _solventVialValues = { SpecialVials.A, SpecialVials.B };
        public SpecialVials[] SolventVialValues
        {
            get { return _solventVialValues; }
            set { _solventVialValues = value; OnPropertyChanged("SolventVialValues"); }
        }

        /// <summary>
        /// Суммарный объем упаковки сэндвича
        /// </summary>
        [Browsable(false)]
        public override double SumVolume
        {
            // SolventVolume's setter raises SumVolume, so this total stays current when it
            // changes.
            get { return base.SumVolume + SolventVolume; }
        }

    }

    /// <summary>
    /// Этап пробы сэндвич со стандартом
    /// </summary>
    public class SamplingSandwichWithStandart : SamplingDoubleSandwich
    {
        #region StandartVial

        public const String StandartVialStr = "StandartVial";

        private Int32 _standartVial = 2;
        /// <summary>
        /// Склянка со стандартом
        /// </summary>
        [DataMember, PropertyOrder(22)]
        public Int32 StandartVial
        {
            get { return _standartVial; }
            set { SetProperty(ref _standartVial, value, StandartVialStr); }
        }

        #endregion

        #region StandartVolume

        public const String StandartVolumeStr = "StandartVolume";

        private Double _standartVolume = 1;
        /// <summary>
        /// Объем стандарта в сэндвиче (у)
        /// </summary>
        [DataMember, PropertyOrder(27)]
        public Double StandartVolume
        {
            get { return _standartVolume; }
            // Like SolventVolume, this raises SumVolume, and StandartVolume is part of the total.
            set
            {
                SetProperty(ref _standartVolume, value, StandartVolumeStr);
                CallChangeSumVolume();
            }
        }

        #endregion

        /// <summary>
        /// Суммарный объем упаковки сэндвича
        /// </summary>
        [Browsable(false)]
        public override double SumVolume
        {
            get { return base.SumVolume + StandartVolume; }
        }

    }
}
