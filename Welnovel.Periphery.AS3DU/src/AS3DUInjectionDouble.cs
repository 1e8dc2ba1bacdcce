/*
 * Extends the double injection step with two serializable double settings, SamplingStageTime and
 * MoveTime, and sets its default Speed to 300. Both settings start at 0 and change only through
 * SetProperty, which gets the matching name constant.
 */
namespace Welnovel.Periphery.AS3DU
{
    using System.Runtime.Serialization;
    using Welnovel.Periphery.AS3D;
    using Welnovel.PeripheryPlugin.Common;

    public class AS3DUInjectionDouble : AS3DInjectionDouble
    {
        /// <summary>
        /// These strings are passed to SetProperty as the property names, so renaming a property
        /// means changing its constant too.
        /// </summary>
        public const string SamplingStageTimeStr = "SamplingStageTime";
        public const string MoveTimeStr = "MoveTime";

        private double _samplingStageTime;
        private double _moveTime;

        public AS3DUInjectionDouble()
        {
            Speed = 300;
        }

        /// <summary>
        /// DataMember includes the value in data contract serialization, and PropertyOrder 60
        /// places it before MoveTime at 70.
        /// </summary>
        [PropertyOrder(60)]
        [DataMember]
        public double SamplingStageTime
        {
            get
            {
                return _samplingStageTime;
            }

            set
            {
                SetProperty(ref _samplingStageTime, value, SamplingStageTimeStr);
            }
        }

        [PropertyOrder(70)]
        [DataMember]
        public double MoveTime
        {
            get
            {
                return _moveTime;
            }

            set
            {
                SetProperty(ref _moveTime, value, MoveTimeStr);
            }
        }
    }
}
