/*
 * Holds integer syringe speeds as a value type for three motions, sampling, injection and sink,
 * each in high, low, custom and on-column variants, twelve in all.
 */
namespace Welnovel.Periphery.AS2M24
{
    internal struct SyringeSpeedSettings
    {
        public int SamplingHigh { get; set; }
        public int SamplingLow { get; set; }
        public int SamplingCustom { get; set; }
        public int OnColumnSampling { get; set; }
        public int InjectionLow { get; set; }
        public int InjectionHigh { get; set; }
        public int InjectionCustom { get; set; }
        public int OnColumnInjection { get; set; }
        public int SinkHigh { get; set; }
        public int SinkLow { get; set; }
        public int SinkCustom { get; set; }
        public int OnColumnSink { get; set; }
    }
}
