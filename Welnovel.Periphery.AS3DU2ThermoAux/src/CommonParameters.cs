/*
 * Holds the common sampling parameters: sampling type, washing type, and needle depths for the
 * vial and the evaporator. Each of these raises change notification through SetProperty under its
 * own name constant. A new instance is marked permanent and starts with no washing and simple
 * sampling. ConfigChanged ties the evaporator depth to the configured maximum, which is kept
 * hidden and starts at -1 until ConfigChanged first runs.
 */
namespace Welnovel.Periphery.AS3DU2ThermoAux
{
    using Welnovel.Periphery.ASCommon;
    using Welnovel.Periphery.ASHS;
    using Welnovel.PeripheryPlugin.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// Общие параметры пробоподготовки
    /// </summary>
    public class CommonParameters : CommonParam
    {
        public const string SamplingTypeStr = nameof(SamplingType);
        private SamplingType _samplingType;

        public const string TypeWashingStr = nameof(TypeWashing);
        private TypeWashing _typeWashing;

        public const string VialDepthStr = nameof(VialDepth);
        public const string EvaporatorDepthStr = nameof(EvaporatorDepth);

        private double _vialDepth = 28;
        private double _evaporatorDepth = 29;

        /// <summary>
        /// Максимальная высота испарителя в конфигурации
        /// </summary>
        private double _maxEvaporatorDepth = -1;

        public CommonParameters()
        {
            IsPermanent = true;
            TypeWashing = TypeWashing.None;
            SamplingType = SamplingType.Simple;
        }

        /// <summary>
        /// Тип отбора
        /// </summary>
        [PropertyOrder(10)]
        [DataMember]
        public SamplingType SamplingType
        {
            get { return _samplingType; }
            set { SetProperty(ref _samplingType, value, SamplingTypeStr); }
        }

        /// <summary>
        /// Тип промывки
        /// </summary>
        [PropertyOrder(20)]
        [DataMember]
        public TypeWashing TypeWashing
        {
            get { return _typeWashing; }
            set { SetProperty(ref _typeWashing, value, TypeWashingStr); }
        }

        /// <summary>
        /// Высота опускания иглы в виале
        /// </summary>
        [PropertyOrder(30)]
        [DataMember]
        public double VialDepth
        {
            get { return _vialDepth; }
            set { SetProperty(ref _vialDepth, value, VialDepthStr); }
        }

        /// <summary>
        /// Высота опускания иглы в испаритель
        /// </summary>
        [PropertyOrder(40)]
        [DataMember]
        public double EvaporatorDepth
        {
            get { return _evaporatorDepth; }
            set { SetProperty(ref _evaporatorDepth, value, EvaporatorDepthStr); }
        }

        /// <summary>
        /// Максимальная высота испарителя в конфигурации
        /// </summary>
        [Hide]
        public double MaxEvaporatorDepth
        {
            get { return _maxEvaporatorDepth; }
            // Assigned directly, so unlike the other properties it raises no change notification.
            set { _maxEvaporatorDepth = value; }
        }

        public void ConfigChanged(double maxEvaporatorDepth)
        {
            // The depth follows the maximum when none has been recorded yet (still -1) or when it
            // still equals the old maximum. For example, old max 29, depth 29 and new max 35 give
            // depth 35, while a depth of 20 would stay 20.
            var isFirstTime = (MaxEvaporatorDepth < 0) || (System.Math.Abs(MaxEvaporatorDepth - EvaporatorDepth) < double.Epsilon);
            MaxEvaporatorDepth = maxEvaporatorDepth;
            // Otherwise only a depth above the new maximum changes, and it is clamped down to it:
            // depth 40 with a new max of 35 becomes 35.
            if (isFirstTime || EvaporatorDepth > maxEvaporatorDepth)
            {
                EvaporatorDepth = maxEvaporatorDepth;
            }
        }

        public override StageType StageType => StageType.InnerSettings;
    }
}
