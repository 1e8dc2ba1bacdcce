/*
 * Base for a detector channel. It holds a sampled signal, metadata exposed through Writable
 * attributes, and lazily created channel-specific and peak sections supplied by subclasses.
 * Samples are kept as a double array. GraphSamples derives curve points from Samples and Frequency
 * on every read. The two protected helpers convert samples to and from a raw byte stream, eight
 * bytes per value, in the platform's BitConverter byte order.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace Welnovel.Converter.CommonTypes
{
    public abstract class ChannelBase : NativeElementBase
    {
        private PeaksBase _peaks;
        private SpecificBase _specific;
        private double[] _samples;
		private string _detectorIdRef;

		protected abstract SpecificBase GetChannelSpecificInstance();

		protected abstract PeaksBase GetPeaksInstance();

        protected override string ClassName
        {
            get { return "channel"; }
        }

        [WritableAs("id")]
        public string Id { get; set; }

        [Writable("detector_idref", "string")]
		public string DetectorIdRef
		{
			get
			{
				// When no id was set, one is derived from Name and cached. A null or empty derived
				// id is recomputed on the next read.
				if (string.IsNullOrEmpty(_detectorIdRef))
					return _detectorIdRef = Helpers.DetectorsHelper.GetId(this.Name);

				return _detectorIdRef;
			}
			set { _detectorIdRef = value; }
		}

        [Writable("name", "string")]
        public string Name { get; set; }

        [Writable("unit", "string")]
        public string Unit { get; set; }

        [Writable("frequency", "r8")]
        public double? Frequency { get; set; }

        [Writable("is_integrable", "boolean")]
        public bool IsIntegrable { get; set; }

        [Writable("samples", "bin.base64")]
        public double[] Samples
        {
            get { return GetSamples(); }
            // GraphSamples is computed from Samples, so listeners are told that both changed.
            set { SetSamples(value);
            InvokePropertyChanged(() => Samples);
                InvokePropertyChanged(() => GraphSamples);
            }
        }

        /// <summary>
        /// The samples as curve points: X is the time of the sample (its index where the frequency
        /// is unknown), Y its value.
        /// </summary>
        public GraphPoint[] GraphSamples
        {
            get
            {
                var samples = Samples;
                if (samples == null)
                    return null;
                // With Frequency 10, index 25 maps to X = 2.5 seconds. A null or non-positive
                // frequency keeps X = 25.
                return samples.Select((value, index) => new GraphPoint { X = Frequency.HasValue && Frequency.Value > 0 ? index / Frequency.Value : index, Y = value }).ToArray();
            }
        }

        [Writable("samples_count", "i4")]
        public int SamplesCount { get; set; }

        public int? Color { get; set; }

        protected void SetSamples(double[] value)
        {
            _samples = value;
        }

        protected double[] GetSamples()
        {
            return _samples;
        }

        [WritableClass]
        public SpecificBase Specific
        {
            get
            {
                // Created once on first access by the subclass factory and reused afterwards.
                return _specific ?? (_specific = GetChannelSpecificInstance());
            }
        }

        [WritableClass]
        public PeaksBase Peaks {
            get
            {
                var peaks = _peaks ?? (_peaks = GetPeaksInstance());
                // Parent is reassigned on every read, so the peaks always point back at this
                // channel even if they were created elsewhere.
                peaks.Parent = this;
                return peaks;
            }
        }

        /// <summary>
        /// Each double becomes 8 bytes, so 3 samples give a 24-byte stream. The stream is returned
        /// positioned at its end, so a reader must rewind it first.
        /// </summary>
        protected Stream DoubleArrayToStream(IList<double> source)
        {
            var stream= new MemoryStream();
            foreach (var item in source)
            {
                var bytes = System.BitConverter.GetBytes(item);
                foreach (var byteItem in bytes)
                {
                    stream.WriteByte(byteItem);
                }   
            }
            return stream;
        }

        /// <summary>
        /// Expects a stream whose length is a multiple of 8. Each 8-byte block starting at an
        /// offset divisible by 8 becomes one double, so 24 bytes give 3 values.
        /// </summary>
        protected double[] StreamToDoubleArray(Stream stream)
        {
            // Rewinds the stream itself, so a stream freshly written by DoubleArrayToStream can be
            // passed in directly.
            stream.Position = 0;
            var byteArray = new byte[stream.Length];
            var doubleArray = new double[stream.Length/8];
            stream.Position = 0;
            stream.Read(byteArray, 0, (int) stream.Length);
            for (var i = 0; i < byteArray.Length; i++)
            {

                if (i%8 == 0)
                {
                    doubleArray[i/8] = System.BitConverter.ToDouble(byteArray, i);
                }
            }
            return doubleArray;
        }
    }
}
