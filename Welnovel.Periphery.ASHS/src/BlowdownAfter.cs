/*
 * A serializable stage for blowing down the syringe after injection. It holds one duration that
 * starts at 5 and is passed to SetProperty with bounds 0.1 and 600. It is checked by default and
 * reports StageType.Blowdown.
 */
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    [DataContract]
    public class BlowdownAfter : Stage
    {
        public BlowdownAfter()
        {
            Title = Properties.Resources.BlowdownAfter_BlowdownAfter_Продувка_шприца_после_ввода;
            IsChecked = true;
        }

        private double _duration = 5;

        [DataMember, PropertyOrder(10)]
        public double Duration
        {
            get { return _duration; }
            set { SetProperty(ref _duration, value, "Duration", 0.1, 600); }
        }

        public override StageType StageType
        {
            get { return StageType.Blowdown; }
        }
    }
}
