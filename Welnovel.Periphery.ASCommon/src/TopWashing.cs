/*
 * Holds a single washing time for the top-washing stage, serialized and shown first. SetProperty
 * bounds it between 0.1 and 600.0, and the stage reports itself as Host.
 */
using System.Runtime.Serialization;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon
{
    public class TopWashing : Stage
    {
        public TopWashing()
        {
            Title = Properties.Resources.TopWashing_TopWashing_Промывка_сверху;
        }

        public const string WashingTimeStr = "WashingTime";

        private double _washingTime = 3.0;

        [PropertyOrder(10)]
        [DataMember]
        public double WashingTime
        {
            get { return _washingTime; }
            set { SetProperty(ref _washingTime, value, WashingTimeStr, 0.1, 600.0); }
        }

        public override StageType StageType
        {
            get { return StageType.Host; }
        }
    }
}
