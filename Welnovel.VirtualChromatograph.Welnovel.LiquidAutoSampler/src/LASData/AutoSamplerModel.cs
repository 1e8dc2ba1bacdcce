namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using Helpers;

    /// <summary>
    /// Autosampler model class.
    /// </summary>
    [Serializable]
    public class AutoSamplerModel : IAutosamplerModel
    {
        /// <summary>
        /// The progm mode private field.
        /// </summary>
        private LasProgMode _progMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoSamplerModel"/> class.
        /// </summary>
        public AutoSamplerModel()
        {
            // Each frame is constructed here so that Frames never yields null and every frame can
            // be written or read without a null check.
            Initialization = new LASInitialization();
            Configuration = new LASConfiguration();
            Status = new LASStatus();
            Mode = new LASMode();
            StartDiagnostics = new LASDiagnostics();
            DiagnosticResults = new LASDiagnosticsResult();
            // Diagnostic is not set here and is not part of Frames, so it stays null unless a
            // caller assigns it.
            ChromatographState = new AutoSamplerChromatographState();
            Service = new LASService();
            // ProgMode and Calibration are created but are not frames, so they never travel in the
            // base64 form.
            ProgMode = new LasProgMode();
            Calibration = new LASCalibration();
        }

        /// <summary>
        /// Gets or sets initialization.
        /// </summary>
        public LASInitialization Initialization { get; set; }

        /// <summary>
        /// Gets or sets configuration.
        /// </summary>
        public LASConfiguration Configuration { get; set; }

        /// <summary>
        /// Gets or sets status.
        /// </summary>
        public LASStatus Status { get; set; }

        /// <summary>
        /// Gets or sets mode.
        /// </summary>
        public LASMode Mode { get; set; }

        /// <summary>
        /// Gets or sets diagnostic.
        /// </summary>
        public LASDiagnostics Diagnostic { get; set; }

        /// <summary>
        /// Gets or sets diagnostic results.
        /// </summary>
        public LASDiagnosticsResult DiagnosticResults { get; set; }

        /// <summary>
        /// Gets or sets start diagnostic.
        /// </summary>
        public LASDiagnostics StartDiagnostics { get; set; }

        /// <summary>
        /// Gets or sets chromatograph state.
        /// </summary>
        public AutoSamplerChromatographState ChromatographState { get; set; }

        /// <summary>
        /// Gets or sets the service.
        /// </summary>
        public LASService Service { get; set; }

        /// <summary>
        /// Gets or sets progm mode.
        /// </summary>
        public LasProgMode ProgMode
        {
            get { return this._progMode; }
            set { this._progMode = value; }
        }

        /// <summary>
        /// Gets or sets calibration.
        /// </summary>
        public LASCalibration Calibration { get; set; }

        /// <summary>
        /// Gets frames.
        /// </summary>
        internal IEnumerable<IFrame> Frames
        {
            get
            {
                // The yield order is the wire layout: each frame reads exactly the bytes the
                // previous one left, so reordering, adding or removing a frame breaks every string
                // written before the change.
                yield return Initialization;
                yield return Configuration;
                yield return Mode;
                yield return StartDiagnostics;
                yield return DiagnosticResults;
                yield return ChromatographState;
                //// Status should be after ChromatographState, because ChromatographState clears he status of the commands in the model
                //// If we would read Service before Status it will be lost
                yield return Status;
                // Service is read last, after Status, so nothing later in the stream can overwrite
                // its sensor values.
                yield return Service;
            }
        }

        /// <summary>
        /// Serializes the model to the base64 string
        /// </summary>
        /// <returns>Base64 string</returns>
        public string Serialize()
        {
            using (var memoryStream = new MemoryStream())
            {
                // A new stream already starts at position zero, so this line has no effect on the
                // output.
                memoryStream.Position = 0;
                var writeWrapper = new WriteWrapper(memoryStream);

                // One method per frame both writes and reads, chosen by the wrapper type, which
                // keeps the write and read layouts in the same field order.
                foreach (var frame in Frames)
                {
                    frame.Serialize(writeWrapper);
                }

                return StreamHelper.ToBase64(memoryStream);
            }
        }

        /// <summary>
        /// Serializes the model to the base64 string
        /// </summary>
        /// <returns>Base64 string</returns>
        public string Serialize(CommandId id)
        {
            // The id argument is not used, so this overload gives the same output as Serialize().
            using (var memoryStream = new MemoryStream())
            {
                memoryStream.Position = 0;
                var writeWrapper = new WriteWrapper(memoryStream);

                foreach (var frame in Frames)
                {
                    frame.Serialize(writeWrapper);
                }

                return StreamHelper.ToBase64(memoryStream);
            }
        }

        /// <summary>
        /// Deserializes the base64 to the current model. Does not replace the model, just updates the fields.
        /// </summary>
        /// <param name="source">Base64 source string.</param>
        /// <param name="predicate">If predicate return true, the data will be readed from input string.
        ///  If the predicate will return false, it will read the frame initialized by the default constructor</param>
        public void Deserialize(string source, Predicate<IFrame> predicate = null)
        {
            using (var memoryStream = new MemoryStream())
            {
                // A malformed base64 source fails inside StreamHelper before any frame is touched,
                // leaving the model unchanged.
                StreamHelper.FromBase64(memoryStream, source);
                // The position must go back to the start after the decoded bytes are written, or
                // the first frame would read from the end of the stream.
                memoryStream.Position = 0;
                var readWrapper = new ReadWrapper(memoryStream);

                foreach (var frame in Frames)
                {
                    // A skipped frame is still read into a throwaway instance of the same type, so
                    // its bytes are consumed and the frames after it stay aligned. This needs a
                    // public parameterless constructor on every frame type.
                    if (predicate != null && !predicate(frame)) { var newFrame = (IFrame)Activator.CreateInstance(frame.GetType()); newFrame.Serialize(readWrapper); continue; }

                    // Frames are updated in place, so property change events fire on the live
                    // objects and earlier setters can affect later ones.
                    frame.Serialize(readWrapper);
                }
            }
        }

        /// <summary>
        /// Deserializes the base64 to the current model. Does not replace the model, just updates the fields.
        /// </summary>
        /// <param name="source">Base64 source string.</param>
        public void Deserialize(string source)
        {
            // This overload takes the same path as the one with a predicate, with no frames
            // skipped.
            using (var memoryStream = new MemoryStream())
            {
                StreamHelper.FromBase64(memoryStream, source);
                memoryStream.Position = 0;
                var readWrapper = new ReadWrapper(memoryStream);

                foreach (var frame in Frames)
                {
                    frame.Serialize(readWrapper);
                }
            }
        }

        /// <summary>
        /// Deserializes the base64 to the current model. Does not replace the model, just updates the fields.
        /// </summary>
        /// <param name="source">Base64 source string.</param>
        public void Deserialize(byte[] source)
        {
            // The byte array is read from its start directly, with no base64 step and no position
            // reset.
            using (var memoryStream = new MemoryStream(source))
            {
                var readWrapper = new ReadWrapper(memoryStream);

                foreach (var frame in Frames)
                {
                    frame.Serialize(readWrapper);
                }
            }
        }

        /// <summary>
        /// Returns the instance from a xml string
        /// </summary>
        /// <typeparam name="T">Return type.</typeparam>
        /// <param name="source">The xml string.</param>
        /// <returns>Return the deserialized instance.</returns>
        public static T FromXmlString<T>(string source)
        {
            try
            {
                // A new XmlSerializer is built on each call. For a plain type argument the
                // framework caches the generated assembly.
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(new StringReader(source));
            }
            catch
            {
                // Any failure, including null or malformed XML, is swallowed and a default
                // instance is returned, so callers cannot tell bad input from an empty object. T
                // needs a parameterless constructor.
                return (T)Activator.CreateInstance(typeof(T));
            }
        }

        /// <summary>
        /// Serialize instance to xml string
        /// </summary>
        /// <typeparam name="T">Instance type.</typeparam>
        /// <param name="source">Instance to be serialized.</param>
        /// <returns>Return xml string object.</returns>
        public static string ToXmlString<T>(T source)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringWriter writer = new StringWriter();
            // Members marked XmlIgnore, such as most of LASStatus, are left out of the XML.
            serializer.Serialize(writer, source);
            return writer.ToString();
        }
    }
}
