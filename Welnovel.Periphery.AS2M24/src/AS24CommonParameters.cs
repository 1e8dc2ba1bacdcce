/*
 * Extends the shared common parameters with two serialized settings, a vial check and a speed
 * selection, each stored through SetProperty under its property name.
 */
using Welnovel.PeripheryPlugin.Common;
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    public class AS24CommonParameters : CommonParameters
    {
        private VialCheck _vialCheck;

        [PropertyOrder(100), DataMember]
        public VialCheck VialCheck
        {
            get => _vialCheck;
            set => SetProperty(ref _vialCheck, value, "VialCheck");
        }

        public const string SpeedSelectionStr = "SpeedSelection";
        /// <summary>
        /// New instances start at Custom; PropertyOrder 110 places this setting after VialCheck at
        /// 100.
        /// </summary>
        private SpeedSelection _speedSelection = SpeedSelection.Custom;

        [PropertyOrder(110), DataMember]
        public SpeedSelection SpeedSelection
        {
            get => _speedSelection;
            set => SetProperty(ref _speedSelection, value, SpeedSelectionStr);
        }
    }
}
