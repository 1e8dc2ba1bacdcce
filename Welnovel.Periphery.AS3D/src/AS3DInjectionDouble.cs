/*
 * A variant of AS3DInjection that adds a second evaporator number and a delay. Both are serialized
 * and ordered 40 and 50 by PropertyOrder, and IsUnknown stays true.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;
using System.Runtime.Serialization;

namespace Welnovel.Periphery.AS3D
{
    public class AS3DInjectionDouble : AS3DInjection
    {
        /// <summary>
        /// Starts at 2 rather than 0, so a new instance already carries 2 before anything sets it.
        /// </summary>
        private int _evaporatorNumber2 = 2;

        public const string EvaporatorNumber2Str = "EvaporatorNumber2";
        [DataMember]
        [PropertyOrder(40)]
        public int EvaporatorNumber2
        {
            get { return _evaporatorNumber2; }
            set { SetProperty(ref _evaporatorNumber2, value, EvaporatorNumber2Str); }
        }

        private double _delay;
        [PropertyOrder(50)]
        [DataMember]
        public double Delay
        {
            get { return _delay; }
            set { SetProperty(ref _delay, value, "Delay"); }
        }

        public override bool IsUnknown { get { return true; } }
    }
}
