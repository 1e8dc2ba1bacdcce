/*
 * Holds the stage-wide sampling and washing choices and the vial and evaporator depths.
 * BaseASMethod.AddDefaultCommonRules attaches rules to these properties by name. The stage is
 * permanent and reports itself as Dynamic. ConfigChanged stores a new evaporator depth limit and
 * moves EvaporatorDepth onto it when needed.
 */
using System;
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon
{
    public class CommonParameters : Stage
    {
        #region SamplingType

        public const string SamplingTypeStr = "SamplingType";

        private SamplingType _samplingType;

        [PropertyOrder(10)]
        [DataMember]
        public SamplingType SamplingType
        {
            get { return _samplingType; }
            set { SetProperty(ref _samplingType, value, SamplingTypeStr); }
        }

        #endregion

        #region TypeWashing

        public const string TypeWashingStr = "TypeWashing";

        private TypeWashing _typeWashing;

        [PropertyOrder(20)]
        [DataMember]
        public TypeWashing TypeWashing
        {
            get { return _typeWashing; }
            set { SetProperty(ref _typeWashing, value, TypeWashingStr); }
        }

        #endregion

        #region VialDepth

        public const string VialDepthStr = "VialDepth";

        private double _vialDepth = 28.0;

        [PropertyOrder(30)]
        [DataMember]
        public double VialDepth
        {
            get { return _vialDepth; }
            set { SetProperty(ref _vialDepth, value, VialDepthStr); }
        }

        #endregion

        #region EvaporatorDepth

        public const string EvaporatorDepthStr = "EvaporatorDepth";

        private double _evaporatorDepth = 29.0;

        [PropertyOrder(40)]
        [DataMember]
        public double EvaporatorDepth
        {
            get { return _evaporatorDepth; }
            set { SetProperty(ref _evaporatorDepth, value, EvaporatorDepthStr); }
        }
        #endregion

        #region MaxEvaporatorDepth

        /// <summary>
        /// The value -1 means no limit has been set yet. This value is hidden from display and
        /// assigned without a change notification.
        /// </summary>
        private double _maxEvaporatorDepth = -1;

        [Hide]
        [DataMember]
        public double MaxEvaporatorDepth
        {
            get
            {
                return _maxEvaporatorDepth;
            }
            set { _maxEvaporatorDepth = value; }
        }
        #endregion

        public CommonParameters()
        {
            // TypeWashing and SamplingType start at None and Simple, which sit inside the ranges
            // that BaseASMethod auto-corrects to.
            IsPermanent = true;
            TypeWashing = TypeWashing.None;
            SamplingType = SamplingType.Simple;
        }

        public void ConfigChanged(double maxEvaporatorDepth)
        {
            // A depth that equalled the old limit, or any first call, follows the new limit. For
            // example, depth 29 with limit 29 and a new limit of 35 gives 35. Depth 20 with limit
            // 29 and a new limit of 25 stays 20. Depth 30 with a new limit of 25 is clamped to 25.
            var maxPosChanged = MaxEvaporatorDepth < 0 || Math.Abs(MaxEvaporatorDepth - EvaporatorDepth) < double.Epsilon;
            MaxEvaporatorDepth = maxEvaporatorDepth;
            if(maxPosChanged || EvaporatorDepth > maxEvaporatorDepth)
                EvaporatorDepth = maxEvaporatorDepth;
        }

        public override StageType StageType
        {
            get { return StageType.Dynamic; } 
        }
    }
}
