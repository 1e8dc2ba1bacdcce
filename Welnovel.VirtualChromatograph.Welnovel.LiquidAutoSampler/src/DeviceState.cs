/*
 * Holds a snapshot of the sampler's current positions as settable public auto-properties with no
 * change notification: the carriage and tap as CarriagePositionId and TapPosition values, and the
 * valve, syringe and two needle axes as floats.
 */
using System.Xml.Serialization;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
    public class DeviceState
    {
        #region   小车读取和写入

        /// <summary>
        ///     小车当前位置
        /// </summary>
        public CarriagePositionId carriageCurrentPosition { get; set; }

        #endregion

        #region   注射器开关阀轴参数读取和写入

        /// <summary>
        /// Typed as TapPosition rather than as a float like the axis positions below.
        /// </summary>
        public TapPosition tapCurrentPosition { get; set; }

        /// <summary>
        ///     六通阀轴的位置
        /// </summary>
        public float valveCurrentPosition { get; set; }

        /// <summary>
        ///     注射器轴的位置
        /// </summary>
        public float syringeCurrentPosition { get; set; }

        /// <summary>
        ///     粗针轴
        /// </summary>
        public float externalneedleCurrentPosition { get; set; }

        /// <summary>
        ///     细针轴
        /// </summary>
        public float internalneedleCurrentPosition { get; set; }
        #endregion
    }
}
