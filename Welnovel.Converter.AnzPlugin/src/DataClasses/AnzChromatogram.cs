/*
 * Wraps one gzip-compressed XML chromatogram file and delegates its content to an inner
 * chromatogram. The inner chromatogram comes from the plugin whose Id matches the root's format_id
 * attribute, which defaults to "Analytic25". The decompressed root element and the inner
 * chromatogram are each built lazily and cached. CloseSource drops both caches, so the next access
 * reads the file again. Saving serializes the inner chromatogram to XML, gzips it and writes it
 * into the project folder under a name built from the passport date and number. Passport data is
 * read from the "passport" element alone, without building the inner chromatogram.
 */
namespace Welnovel.Converter.AnzPlugin.DataClasses
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using CommonTypes;
    using CommonTypes.CommonPlugins;
    using CommonTypes.Utils;
    using Logger;

    class AnzChromatogram : ChromatogramBase
    {
        #region Fields

        /// <summary>
        /// Holds the decompressed root of the file at Path. It is reset to null by CloseSource and
        /// after GetPassportData, so the next read decompresses the file again.
        /// </summary>
        private Lazy<XElement> _chromatogramElement;
        /// <summary>
        /// The cached inner chromatogram. FromXml may set it directly; otherwise the first read of
        /// Chromatogram fills it from ChromatogramL.
        /// </summary>
        private ChromatogramBase _chromatogram;
        private Lazy<ChromatogramBase> _chromatogramL;

        #endregion

        #region Properties

        private Lazy<XElement> ChromatogramElement
        {
            // The factory-only Lazy constructor is thread-safe, and it caches a thrown exception,
            // rethrowing it on each later Value call until the field is reset.
            get { return _chromatogramElement ?? (_chromatogramElement = new Lazy<XElement>(GetChromatogramElement)); }
        }

        private Lazy<ChromatogramBase> ChromatogramL
        {
            get
            {
                // Passing true makes the first concurrent readers run SelfFromNative only once.
                // SelfFromNative also sets Source, Path and ParentResult on this wrapper.
                return _chromatogramL ??
                       (_chromatogramL = new Lazy<ChromatogramBase>(() => SelfFromNative(TmpSource, null) as ChromatogramBase, true));
            }
        }

        private ChromatogramBase Chromatogram
        {
            get { return _chromatogram ?? (_chromatogram = ChromatogramL.Value); }
        }

        #endregion

        #region Methods

        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                // A target of any type other than ProjectDataPack writes nothing and returns null.
                var project = target as ProjectDataPack;
                if (project == null)
                    return null;
                if (Chromatogram == null)
                    return null;
                // Creating a folder that already exists does nothing, and the call still returns
                // its full path.
                var directory = Directory.CreateDirectory(project.ProjectPath);
                var folder = directory.FullName;
                // The name is the passport date as yyyyMMdd-HHmmss, then the passport number in
                // square brackets, then ".anz". Two saves with the same date and number therefore
                // write to the same file.
                var fileName = string.Format("{0}[{1}]{2}", Passport.Date.ToString("yyyyMMdd-HHmmss"),
                                             Passport.Number, AnzConsts.Extension.Replace("*", ""));
                var fullPath = System.IO.Path.Combine(folder, fileName);
                using (var stream = new FileStream(fullPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                {
                    // OpenOrCreate does not truncate an existing file, so clearing its length
                    // first keeps a shorter output from leaving old bytes at the end.
                    stream.SetLength(0);
                    using (var memStream = new MemoryStream())
                    {
                        // The whole XML is built in memory first, then compressed and copied into
                        // the file.
                        Chromatogram.ToXml(null).Save(memStream);
                        using (Stream outStream = Zipper.GzipCompressStream(memStream))
                            Zipper.CopyStream(outStream, stream);
                    }
                }
                // From this point on, this wrapper refers to the file it has just written.
                Path = fullPath;
                // Returns the inner chromatogram, not the wrapper.
                return Chromatogram;
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{F1180436-9329-48B2-AE9E-0E7FCFBB5439}");
                return null;
            }
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                // Source must be a path string; any other type fails the cast below, which is
                // logged and leads to an empty AnzChromatogram.
                if (source == null)
                    return null;
                Source = source;
                Path = (string)source;
                ParentResult = parentResult;
                // Reading the value decompresses the file. A missing file instead gives an empty
                // "Chromatogram" element, which then falls back to the default format id.
                var element = ChromatogramElement.Value;
                var attr = element.Attribute("format_id");
                var formatId = attr == null ? "Analytic25" : attr.Value;
                var plugin = PluginsManager.Instance.Plugins.FirstOrDefault(pl => pl.Id == formatId);
                // If no plugin has that Id, a new AnzChromatogram is used. Its FromXml finds no
                // matching plugin either, so it stays without an inner chromatogram.
                var chromatogram = plugin != null ? plugin.GetChromatogramInstance() : new AnzChromatogram();
                chromatogram.FromXml(element);
                return chromatogram;
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{91C48178-9D5D-4FAC-B459-0EDF66D09361}");
            }
            // Reached only after an exception, so callers get an empty wrapper rather than null.
            return new AnzChromatogram();
        }

        private XElement GetChromatogramElement()
        {
            if (!File.Exists(Path))
                return new XElement("Chromatogram");

            // FileShare.Read lets other readers open the file while it is being decompressed.
            using (var fileStream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var inStream = Zipper.GzipDecompressStream(fileStream))
                return XElement.Load(inStream);
        }

        /// <summary>
        /// Ignores its arguments and only clears the caches.
        /// </summary>
        protected override void CloseSource(object source, object parentResult)
        {
            _chromatogramElement = null;
            _chromatogram = null;
            _chromatogramL = null;
        }

        protected override string GetFormatId()
        {
            return AnzConsts.Id;
        }

        protected override string GetVersion()
        {
            return "1";
        }

        /// <summary>
        /// Gets instance of <see cref="PassportBase"/> class
        /// </summary>
        /// <returns>instance of <see cref="PassportBase"/> class</returns>
        protected override PassportBase GetPassportInstance()
        {
            // This and the other Get*Instance overrides force the inner chromatogram to be built
            // on first use, which decompresses and parses the whole file.
            return Chromatogram.Passport;
        }

        /// <summary>
        /// Gets instance of <see cref="InstrumentBase"/> class
        /// </summary>
        /// <returns>instance of <see cref="InstrumentBase"/> class</returns>
        protected override InstrumentBase GetInstrumentInstance()
        {
            return Chromatogram.Instrument;
        }

        /// <summary>
        /// Gets instance of <see cref="ProcessingBase"/> class
        /// </summary>
        /// <returns>instance of <see cref="ProcessingBase"/> class</returns>
        protected override ProcessingBase GetProcessingInstance()
        {
            return Chromatogram.Processing;
        }

        /// <summary>
        /// Gets instance of <see cref="ComponentsBase"/> class
        /// </summary>
        /// <returns>instance of <see cref="ComponentsBase"/> class</returns>
        protected override ComponentsBase GetComponentsInstance()
        {
            return Chromatogram.Components;
        }

        /// <summary>
        /// Gets instance of <see cref="ChannelsBase"/> class
        /// </summary>
        /// <returns>instance of <see cref="ChannelsBase"/> class</returns>
        protected override ChannelsBase GetChannelsInstance()
        {
            return Chromatogram.Channels;
        }

        /// <summary>
        /// Gets instance of <see cref="EventsBase"/> class
        /// </summary>
        /// <returns>instance of <see cref="EventsBase"/> class</returns>
        protected override EventsBase GetEventsInstance()
        {
            return Chromatogram.Events;
        }

        public override void UpdateSource()
        {
            // Writes back using the Source and ParentResult that SelfFromNative recorded.
            ToNative(Source, ParentResult);
        }

        public override List<string> AvailablePurposes
        {
            get
            {
                // GetValues returns the members sorted by value, so a member's position in the
                // list equals its value when the values run 0, 1, 2 and so on. GetPassportData
                // relies on this when it indexes by Purpose.
                var enumConverter = TypeDescriptor.GetConverter(typeof(Purposes));
                return Enum.GetValues(typeof(Purposes)).Cast<object>().Select(
                    purpose => enumConverter.ConvertToString(purpose)).ToList();
            }
        }

        protected override Passport GetPassportData()
        {
            try
            {
                var element = ChromatogramElement.Value;
                var tempPassport = new TmpPassport();
                tempPassport.FromXml(element.Element("passport"));
                // Releases the decompressed XML once the passport has been read, so listing many
                // files does not keep every document in memory.
                _chromatogramElement = null;
                // A Purpose index outside the list throws, which ends in the "Loading error"
                // passport below.
                return new Passport
                    {
                        Analyst = tempPassport.Analyst,
                        Name = tempPassport.Name,
                        Date = tempPassport.Date,
                        Number = new ChromatogramNumber { Value = tempPassport.Number.ToString(CultureInfo.InvariantCulture) },
                        Sample = tempPassport.Sample,
                        Purpose = AvailablePurposes[tempPassport.Purpose]
                    };

            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{C0BBC0AD-7D3A-42B5-9C74-6F2F12BBB105}");
            }
            return new Passport { Name = "Loading error" };
        }

        /// <summary>
        /// Both FromNative and ToNative call the Self methods directly, instead of going through
        /// the base implementations.
        /// </summary>
        public override object FromNative(object source, object parentResult)
        {
            return SelfFromNative(source, parentResult);
        }

        public override object ToNative(object target, object parentResult)
        {
            return SelfToNative(target, parentResult);
        }

        public override void FromXml(XElement element)
        {
            try
            {
                var chromatogramElement = element;
                var attr = chromatogramElement.Attribute("format_id");
                var formatId = attr == null ? "Analytic25" : attr.Value;
                // Takes the first plugin with a matching Id. If none matches, _chromatogram keeps
                // its earlier value, and when that value is null the element is ignored.
                foreach (var plugin in PluginsManager.Instance.Plugins.Where(plugin => plugin.Id == formatId))
                {
                    _chromatogram = plugin.GetChromatogramInstance();
                    break;
                }
                if (_chromatogram != null)
                    _chromatogram.FromXml(chromatogramElement);
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{2EE93A6B-2458-4145-9AB6-65D193D1067A}");
            }
        }

        public override string PluginId
        {
            get { return AnzConsts.Id; }
        }

        public override XElement ToXml(XElement parent)
        {
            // Delegates entirely to the inner chromatogram, so the whole file is loaded first.
            return Chromatogram.ToXml(parent);
        }

        #endregion

        #region Tmp

        /// <summary>
        /// A minimal passport used only to parse the "passport" element through its inherited
        /// FromXml; its native-conversion and specifics members return null.
        /// </summary>
        class TmpPassport : PassportBase
        {
            protected override object SelfToNative(object target, object parentResult) { return null; }

            protected override object SelfFromNative(object source, object parentResult) { return null; }

            public override SpecificBase GetPassportSpecificInstance() { return null; }

            protected override IEnumerable<ListItem> GetAdditionalItems() { return null; }
        }

        #endregion
    }
}
