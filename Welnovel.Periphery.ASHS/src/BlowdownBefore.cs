/*
 * The blowdown stage used before sampling reuses the after-injection stage's Duration and
 * StageType.Blowdown and adds an unbounded serialized Volume.
 */
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    [DataContract]
    public class BlowdownBefore : BlowdownAfter
    {
        public BlowdownBefore()
        {
            Title = Properties.Resources.BlowdownBefore_BlowdownBefore_Продувка_шприца_перед_отбором;
            // The base constructor has already set 5, so this goes through the bounded setter
            // again to lower the default to 1.
            Duration = 1;
            IsChecked = true;
        }

        private double _volume;

        [DataMember, PropertyOrder(20)]
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }
    }
}
