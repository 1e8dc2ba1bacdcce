/*
 * Adds two on/off parameters to the common parameter set: double injection and washing between
 * sampling vials. Both are serialized as data members, are ordered 100 then 110 by PropertyOrder,
 * and pass every assignment through SetProperty with the matching name constant.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;
using System.Runtime.Serialization;

namespace Welnovel.Periphery.AS3D
{
    public class AS3DCommonParameters : CommonParameters
    {
        public const string DoubleInjectionStr = "DoubleInjection";

        private bool _doubleInjection;
        [PropertyOrder(100)]
        [DataMember]
        public bool DoubleInjection
        {
            get { return _doubleInjection; }
            set { SetProperty(ref _doubleInjection, value, DoubleInjectionStr); }
        }

        public const string WashBetweenSamplingVialsStr = "WashBetweenSamplingVials";
        private bool _washBetweenSamplingVials;
        [PropertyOrder(110)]
        [DataMember]
        public bool WashBetweenSamplingVials
        {
            get { return _washBetweenSamplingVials; }
            set { SetProperty(ref _washBetweenSamplingVials, value, WashBetweenSamplingVialsStr); }
        }
    }
}
