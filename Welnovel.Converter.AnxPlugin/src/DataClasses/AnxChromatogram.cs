/*
 * Wraps a chromatogram stored as XML in an .anx file and hands its content to the chromatogram
 * type of whichever plugin the file's format_id names. Reading parses the root element once, picks
 * the plugin by id, and lets that plugin's instance fill itself from the XML. Passport,
 * instrument, processing, components, channels, events and XML export then forward to that inner
 * object. Writing serialises the inner object into a new file named from its passport date and
 * number inside the target folder. CloseSource drops all cached state, so the next access reloads
 * it.
 */
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Welnovel.Converter.AnxPlugin.DataClasses
{
    internal class AnxChromatogram : ChromatogramBase
    {
        /// <summary>
        /// Parsed root element of the file at Path, cached until CloseSource or a passport read
        /// clears it.
        /// </summary>
        private Lazy<XElement> _chromatogramElement;
        private Lazy<ChromatogramBase> _chromatogramL;
        private Lazy<XElement> ChromatogramElement
        {
            get
            {
                return _chromatogramElement ?? (_chromatogramElement = new Lazy<XElement>(GetChromatogramElement));
            }
        }

        private Lazy<ChromatogramBase> ChromatogramL
        {
            get
            {
                // Thread-safe lazy load of the inner chromatogram through FromNative on TmpSource;
                // it is used only when no inner object has been set yet.
                return _chromatogramL ?? (_chromatogramL = new Lazy<ChromatogramBase>(()=>((FromNative(TmpSource, null) as ChromatogramBase)), true));
            }
        }
        private ChromatogramBase _chromatogram;
        /// <summary>
        /// Returns the inner object set by FromXml if there is one; otherwise it forces the lazy
        /// load and keeps the result.
        /// </summary>
        private ChromatogramBase Chromatogram
        {
            get
            {
                return _chromatogram ?? (_chromatogram = ChromatogramL.Value);
            }

        }


        /// <summary>
        /// Returns null without writing when there is no inner chromatogram or the target is not a
        /// ProjectDataPack. Logged errors also give null.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                if (Chromatogram == null)
                {
                    return null;
                }
                var projectDataPack = target as ProjectDataPack;
                if (projectDataPack == null)
                {
                    return null; 
                }
                var folder = Directory.CreateDirectory(projectDataPack.ProjectPath);
                // With passport number 7, the name is the timestamp in yyyyMMdd-HHmmss form
                // followed by [7].anx.
                var newName = System.IO.Path.Combine(folder.FullName,
                    string.Format("{0}[{1}]{2}", Passport.Date.ToString("yyyyMMdd-HHmmss"), Passport.Number,
                        AnxConsts.Extension.Replace("*", "")));

                using (var file = new FileStream(newName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                {

                    // OpenOrCreate does not truncate, so without this a shorter XML would leave
                    // trailing bytes of the previous file content.
                    file.SetLength(0);
                    var element = Chromatogram.ToXml();

                    element.Save(file);
                }
                // Path moves to the written file only after a successful save.
                Path = newName;
                return Chromatogram;
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{120221D5-BCDA-4565-9BA5-EF669A5A3ADE}");
            }
            return null;

        }

        /// <summary>
        /// Records the path as both Source and Path, then resolves the plugin from format_id,
        /// defaulting to Analytic25 when the attribute is absent. If no plugin has that id, a plain
        /// AnxChromatogram is created instead. The returned object is the filled inner
        /// chromatogram, not this wrapper; a null source or any error yields null.
        /// </summary>
        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                if (source == null)
                {
                    return null;
                }
                Source = source;
                Path = (string)source;
                ParentResult = parentResult;

                var chromatogramElement = ChromatogramElement.Value;
                var attr = chromatogramElement.Attribute("format_id");
                var id = attr == null ? "Analytic25" : attr.Value;
                var plugin = Welnovel.Converter.CommonTypes.CommonPlugins.PluginsManager.Instance.Plugins.FirstOrDefault(pl => pl.Id == id);
                var nch = plugin == null ? new AnxChromatogram() : plugin.GetChromatogramInstance();

                nch.FromXml(chromatogramElement);
                return nch;
            }
            catch (Exception e)
            {

                EventsLogger.Current.ErrorMessage(this, e, "{C2CEA446-554E-4F11-AC3C-5DF764E37573}");
            }

            return null;

        }


        /// <summary>
        /// A missing file yields an empty Chromatogram element rather than an error.
        /// FileShare.ReadWrite lets other handles read or write the file while it is open here.
        /// </summary>
        private XElement GetChromatogramElement()
        {
            if (!File.Exists(Path))
            {
                return new XElement("Chromatogram");
            }
            using (var file = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return XElement.Load(file);
            }

        }


        /// <summary>
        /// Clearing all three fields makes the next Chromatogram or ChromatogramElement access
        /// rebuild its lazy wrapper and reload from disk.
        /// </summary>
        protected override void CloseSource(object source, object parentResult)
        {
            _chromatogramElement = null;
            _chromatogram = null;
            _chromatogramL = null;
        }

        protected override string GetFormatId()
        {
            return AnxConsts.Id;
        }

        protected override string GetVersion()
        {
            return "1";

        }

        protected override PassportBase GetPassportInstance()
        {
            return Chromatogram.Passport;
        }

        protected override InstrumentBase GetInstrumentInstance()
        {
            return Chromatogram.Instrument;
        }

        protected override ProcessingBase GetProcessingInstance()
        {
            return Chromatogram.Processing;
        }

        protected override ComponentsBase GetComponentsInstance()
        {
            return Chromatogram.Components;
        }

        protected override ChannelsBase GetChannelsInstance()
        {
            return Chromatogram.Channels;
        }

        protected override EventsBase GetEventsInstance()
        {
            return Chromatogram.Events;
        }

        /// <summary>
        /// Rewrites the chromatogram into the directory of its source file, which also moves Path
        /// to the newly named file.
        /// </summary>
        public override void UpdateSource()
        {
            ToNative(new ProjectDataPack {ProjectPath = System.IO.Path.GetDirectoryName((string)Source)}, ParentResult);
        }

        /// <summary>
        /// Names of all Purposes values as produced by their type converter, in Enum.GetValues
        /// order; GetPassportData indexes into this list.
        /// </summary>
        public override List<string> AvailablePurposes
        {
            get
            {
                var converter = TypeDescriptor.GetConverter(typeof(Welnovel.Converter.CommonTypes.Purposes));
                return
                    Enum.GetValues(typeof(Welnovel.Converter.CommonTypes.Purposes)).Cast<object>()
                        .Select((purpose) => converter.ConvertToString(purpose))
                        .ToList();
            }
        }

        /// <summary>
        /// Reads only the passport element through a throwaway TmpPassport, then drops the cached
        /// element so it is not held after this read. Purpose is an index into AvailablePurposes,
        /// so 0 maps to the first name. An out-of-range index or a missing element is caught and
        /// gives a passport named Loading error.
        /// </summary>
        protected override Welnovel.Converter.CommonTypes.Passport GetPassportData()
        {
            try
            {
                var chromatogramElement = ChromatogramElement.Value;
                var tmpPassport = new TmpPassport();
                tmpPassport.FromXml(chromatogramElement.Element("passport"));
                _chromatogramElement = null;
                return new Welnovel.Converter.CommonTypes.Passport
                {
                    Analyst = tmpPassport.Analyst,
                    Name = tmpPassport.Name,
                    Date = tmpPassport.Date,
                    Number = new Welnovel.Converter.CommonTypes.ChromatogramNumber{Value = tmpPassport.Number.ToString(CultureInfo.InvariantCulture)},
                    Sample = tmpPassport.Sample,
                    Purpose = AvailablePurposes[tmpPassport.Purpose]
                };
            }
            catch (Exception e)
            {
                EventsLogger.Current.ErrorMessage(this, e, "{92DF64D7-F5D2-4550-ABA8-71E9D1BD3D9E}");
            }

            return new Welnovel.Converter.CommonTypes.Passport { Name = "Loading error" };
        }
        /// <summary>
        /// Parsing-only passport whose native conversions, specific instance and extra items all
        /// return null; it serves to read passport XML via FromXml.
        /// </summary>
        class TmpPassport : PassportBase
        {
            protected override object SelfToNative(object target, object parentResult)
            {
                return null;
            }

            protected override object SelfFromNative(object source, object parentResult)
            {
                return null;
            }

            public override SpecificBase GetPassportSpecificInstance()
            {
                return null;
            }

            protected override IEnumerable<ListItem> GetAdditionalItems()
            {
                return null;
            }
        }

        /// <summary>
        /// Both directions call the Self methods directly, so FromNative returns the inner
        /// chromatogram and ToNative returns it after writing.
        /// </summary>
        public override object FromNative(object source, object parentResult)
        {
            return SelfFromNative(source, parentResult);
        }

        public override object ToNative(object target, object parentResult)
        {
            return SelfToNative(target, parentResult);
        }
        /// <summary>
        /// Takes the first plugin whose Id equals format_id (default Analytic25) and lets its new
        /// instance read the element. When no plugin matches, _chromatogram keeps its earlier value
        /// and is filled only if it is non-null. Errors are logged.
        /// </summary>
        public override void FromXml(XElement element)
        {
            try
            {
                var chromatogramElement = element;
                var attr = chromatogramElement.Attribute("format_id");
                var id = attr == null ? "Analytic25" : attr.Value;
                foreach (var plugin in Welnovel.Converter.CommonTypes.CommonPlugins.PluginsManager.Instance.Plugins.Where(plugin => plugin.Id == id))
                {
                    _chromatogram = plugin.GetChromatogramInstance();
                    break;
                }
                if (_chromatogram != null)
                {
                    _chromatogram.FromXml(chromatogramElement);
                }

            }
            catch (Exception e)
            {
                EventsLogger.Current.ErrorMessage(this, e, "{A47F01DE-9783-4785-A9F6-E6896A8D050D}");
            }
        }

        public override string PluginId
        {
            get { return "Anx"; }
        }

        /// <summary>
        /// Forwards to the inner chromatogram, triggering its lazy load first if needed.
        /// </summary>
        public override XElement ToXml(XElement parent = null)
        {
            return Chromatogram.ToXml(parent);
        }




    }
}
