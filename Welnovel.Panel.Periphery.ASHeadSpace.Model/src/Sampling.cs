/*
 * Defines the sampling stage: volume, speed, syringe count, piston latency and vial depth.
 * ASHSMethod binds Volume's Max to the syringe volume, and GetSamplingTime computes a duration
 * from Volume, Speed, SyringeCount and PistonLatency.
 */
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class Sampling : Welnovel.Panel.Periphery.ASCommon.ASStage
    {
        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> Volume { get; private set; }   // Объём

        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> Speed { get; private set; }    // Скорость
        public Welnovel.Panel.Periphery.ASCommon.Parameter<int> SyringeCount { get; private set; }

        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> PistonLatency { get; private set; }

        /// <summary>
        /// Глубина в сосуде
        /// </summary>
        public Welnovel.Panel.Periphery.ASCommon.Parameter<int> VialDepth { get; private set; }


        public Sampling()
        {
            Init(Resources.Sampling_Name, true, "{1728BD72-5615-4678-8B06-54046C304BBF}");

            // ASHSMethod binds this parameter's Max to the syringe volume and validates it against
            // that volume.
            Volume = CreateParameter(Resources.Sampling_Volume, 1.0, 0.0, 1000);
            Speed = CreateParameter(Resources.Sampling_Speed, 10.0, 0.1, 1000);
            SyringeCount = CreateParameter(Resources.Sampling_SyringeCount, 0, 0, 1000);
            // GetSamplingTime divides this value by 60 and counts it twice for each aspiration.
            PistonLatency = CreateParameter(Resources.Sampling_PistonLatency, 20.0, 0.1, 600);
            // An integer depth from 0 to 24; Default sets 24, the top of the range.
            VialDepth = CreateParameter(Resources.Sampling_VialDepth, 10, 0, 24);
        }
    }
}
