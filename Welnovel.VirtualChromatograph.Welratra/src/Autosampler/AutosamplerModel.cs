/*
 * Groups the ten autosampler parts and converts them as a whole to and from one byte layout,
 * Base64-encoded in the string forms. Parts lists them in a fixed order that both serialization
 * and deserialization walk, so the layout depends only on that order and on each part's own
 * Serialize. Each part's Serialize is handed a WriteWrapper to produce bytes or a ReadWrapper to
 * load them, so the same method serves both directions.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    [Serializable]
    public class AutosamplerModel
    {
        public AutosamplerModel()
        {
            AnalysisProgram = new AutosamplerAnalysisProgram();
            InstrumentInformation = new AutosamplerInstrumentInformation();
            Positions = new AutosamplerPositions();
            Status = new AutosamplerStatus();
            ProgramStatus = new AutosamplerProgramStatus();
            MotorPositions = new AutosamplerMotorPositions();
            ActiveAnalysisProgram = new AutosamplerActiveAnalysisProgram();
            SystemSettings = new AutosamplerSystemSettings();
            Syringe = new AutosamplerSyringe();
            SampleSequence = new AutosamplerSampleSequence();
        }

        public AutosamplerAnalysisProgram AnalysisProgram { get; set; }
        public AutosamplerInstrumentInformation InstrumentInformation { get; set; }
        public AutosamplerPositions Positions { get; set; }
        public AutosamplerStatus Status { get; set; }
        public AutosamplerProgramStatus ProgramStatus { get; set; }
        public AutosamplerMotorPositions MotorPositions { get; set; }
        public AutosamplerActiveAnalysisProgram ActiveAnalysisProgram { get; set; }
        public AutosamplerSystemSettings SystemSettings { get; set; }
        public AutosamplerSyringe Syringe { get; set; }
        public AutosamplerSampleSequence SampleSequence { get; set; }
        /// <summary>
        /// This order is the wire order: adding, removing or reordering a part changes the byte
        /// layout, and strings produced before the change will no longer load correctly.
        /// </summary>
        private IEnumerable<IDevicePart> Parts
        {
            get
            {
                yield return AnalysisProgram;
                yield return InstrumentInformation;
                yield return Positions;
                yield return Status;
                yield return ProgramStatus;
                yield return MotorPositions;
                yield return ActiveAnalysisProgram;
                yield return SystemSettings;
                yield return Syringe;
                yield return SampleSequence;
            }
        }

        /// <summary>
        /// Writes every part in Parts order into one memory stream and returns the whole buffer as
        /// Base64.
        /// </summary>
        public string Serialize()
        {
            using (var stream = new MemoryStream())
            {
                stream.Position = 0;
                var writeWrapper = new WriteWrapper(stream);
                foreach (var part in Parts)
                {
                    part.Serialize(writeWrapper);
                }
                return StreamHelper.ToBase64(stream);
            }
        }

        /// <summary>
        /// Decodes the Base64 source and reads every part in order. With a null predicate every
        /// part is overwritten; a part for which the predicate returns false is read into a
        /// throwaway copy instead and keeps its current values.
        /// </summary>
        public void Deserialize(string source, Predicate<IDevicePart> predicate = null)
        {
            using (var stream = new MemoryStream())
            {
                StreamHelper.FromBase64(stream, source);
                stream.Position = 0;
                var readWrapper = new ReadWrapper(stream);
                foreach (var part in Parts)
                {
                    if (predicate != null && !predicate(part))
                    {
                        // The throwaway copy needs a public parameterless constructor; reading
                        // into it consumes exactly that part's bytes, so the parts after it stay
                        // aligned.
                        var instance = (IDevicePart) Activator.CreateInstance(part.GetType());
                        instance.Serialize(readWrapper);
                    }
                    else
                        part.Serialize(readWrapper);
                }
            }
        }
        /// <summary>
        /// Raw-bytes overload with no Base64 step and no filtering: every part is overwritten from
        /// the buffer in Parts order.
        /// </summary>
        public void Deserialize(byte[] source)
        {
            using (var stream = new MemoryStream(source))
            {
                var readWrapper = new ReadWrapper(stream);
                foreach (var part in Parts)
                {
                    part.Serialize(readWrapper);
                }
            }
        }
    }
}
