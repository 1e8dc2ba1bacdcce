/*
 * Solvent-washing step for this device that splits washing into two solvents, A and B, each with
 * its own volume, fill volume and repeat count, plus a vial selection of type AS24SolventVials.
 * The constructor sets both speeds to 300, and new instances start with volumes of 5, fill volumes
 * of 80 and counts of 1. The plain WashVials, Volume and Count properties are marked Hide and
 * carry no DataMember, while the A/B properties and AS24WashVials are ordered and marked
 * DataMember.
 */
using Welnovel.PeripheryPlugin.Common;
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    public class AS24SolventWashing : SolventWashing
    {
        private AS24SolventVials _washVials;
        /// <summary>
        /// Notification name for AS24WashVials; it is that property's own name, not the name of the
        /// hidden WashVials.
        /// </summary>
        public const string WashVialsStr = "AS24WashVials";
        public const string VolumeAStr = "VolumeA";
        public const string VolumeBStr = "VolumeB";
        public const string FillVolumeAStr = "FillVolumeA";
        public const string FillVolumeBStr = "FillVolumeB";
        public const string CountAStr = "CountA";
        public const string CountBStr = "CountB";
        private double _volumeA = 5d;
        private double _volumeB = 5d;
        private double _filVolumeA = 80d;
        private double _filVolumeB = 80d;
        private int _countA = 1;
        private int _countB = 1;

        public AS24SolventWashing()
        {
            Speed = 300;
            SamplingSpeed = 300;
        }

        [Hide]
        public SpecialVials[] WashVials { get; set; }

        [Hide]
        public double Volume { get; set; }

        [Hide]
        public int Count { get; set; }

        [PropertyOrder(10), DataMember]
        public AS24SolventVials AS24WashVials
        {
            get => _washVials;
            // Unlike the other setters this one bypasses SetProperty, so it stores the value and
            // raises the change notification on every assignment, even when the same vials are
            // assigned again.
            set
            {
                _washVials = value;
                OnPropertyChanged(WashVialsStr);
            }
        }

        [PropertyOrder(19), DataMember]
        public double VolumeA
        {
            get => _volumeA;
            set => SetProperty(ref _volumeA, value, VolumeAStr);
        }

        [PropertyOrder(20), DataMember]
        public double VolumeB
        {
            get => _volumeB;
            set => SetProperty(ref _volumeB, value, VolumeBStr);
        }

        [PropertyOrder(21), DataMember]
        public double FillVolumeA
        {
            get => _filVolumeA;
            set => SetProperty(ref _filVolumeA, value, FillVolumeAStr);
        }

        [PropertyOrder(22), DataMember]
        public double FillVolumeB
        {
            get => _filVolumeB;
            set => SetProperty(ref _filVolumeB, value, FillVolumeBStr);
        }

        [PropertyOrder(29), DataMember]
        public int CountA
        {
            get => _countA;
            // CountA and CountB pass bounds 0 and 100 to SetProperty, while the volume setters
            // pass none.
            set => SetProperty(ref _countA, value, CountAStr,0,100);
        }

        [PropertyOrder(30), DataMember]
        public int CountB
        {
            get => _countB;
            set => SetProperty(ref _countB, value, CountBStr,0,100);
        }
    }
}
