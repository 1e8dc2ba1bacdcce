/*
 * Converts a chromatogram between NetCDF files and the shared chromatogram model. Each
 * Get*Instance call runs Load, which opens the cached reader on TmpSource and fills the passport,
 * instrument text, one channel with its samples, and the peaks with their named components, then
 * closes the reader. The model keeps times in days, while the file keeps them in seconds (or in
 * minutes, per retention_unit), so times are scaled both on reading and on writing. ToNative
 * writes one .cdf per named, non-empty channel into the project folder and puts the passport date
 * in each file name, so GetPassportData can later read the date back from the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Dummmies;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;
using Welnovel.Converter.NetCDFPlugin.Helpers;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    public class NetCDFChromatogram : ChromatogramBase
    {
        /// <summary>
        /// Специфическое текстовое поле (учетное поле "Перечень операторов, выполнявших анализ")
        /// </summary>
        private const string NetCdfInstrumentComments = "instrument_comments";

        /// <summary>
        /// Filled on first use by AvailablePurposes with one purpose; GetPassportData takes its
        /// first entry.
        /// </summary>
        private List<string> _availablePurposes;

        private NetCdfReader _reader;
        /// <summary>
        /// Opens TmpSource once and caches the reader, or yields null when TmpSource is not a
        /// non-empty string. CloseSource clears the cache, so the next access opens the file again.
        /// </summary>
        private NetCdfReader Reader
        {
            get
            {
                return string.IsNullOrEmpty(TmpSource as string) ? null : _reader ?? (_reader = new NetCdfReader(TmpSource as string));
            }
        }

        public override object FromNative(object source, object parentResult)
        {
            return source;
        }

        /// <summary>
        /// Writes each channel to its own file and returns target unchanged. Anything other than a
        /// ProjectDataPack, or an empty project path, comes back without writing and without
        /// setting Path; errors raised while writing are logged and not rethrown.
        /// </summary>
        public override object ToNative(object target, object parentResult)
        {
            var datapack = target as ProjectDataPack;
            if (datapack == null) return target;
            var projectPath = datapack.ProjectPath;
            try
            {
                if (string.IsNullOrEmpty(projectPath)) return target;
                // Channels with no name or no samples are skipped, so no empty files are written.
                var channels = Channels.Cast<NetCDFChannel>().Where(ch => !string.IsNullOrEmpty(ch.Name) && ch.Samples.Length != 0);
                foreach (var channel in channels)
                {
                    var date = Passport.Date;
                    string fileName = null;
                    // Invalid file-name characters in the channel name become underscores, e.g.
                    // "FID/A" turns into "FID_A".
                    var name = channel.Name.Replace(System.IO.Path.GetInvalidFileNameChars(), '_');
                    // Starts from the passport date and adds one second per try until the name is
                    // free, so an existing file is never overwritten; the timestamp uses the same
                    // pattern that StringExtension.GetDateTime parses back.
                    while (string.IsNullOrEmpty(fileName) || File.Exists(fileName))
                    {
                        fileName = System.IO.Path.Combine(projectPath, string.Format("{0} - [{1}].cdf", date.ToString("yyyy-MM-dd HH-mm-ss"), name));
                        date = date.AddSeconds(1);
                    }
                    try
                    {
                        using (var writer = new NetCdfWriter(fileName))
                        {
                            // The Andi helper defines the sample and peak dimensions and the date;
                            // the extra variable and attributes are added after it.
                            Andi.DefineC12(writer, channel.Samples.Length, channel.Peaks.Count, Passport.Date);
                            writer.DefineVariable("retention_index", typeof (float), "peak_number");
                            writer.DefineStringAttribute(null, "detector_name", channel.Name);
                            writer.DefineStringAttribute(null, "detector_unit", channel.Unit);
                            writer.DefineStringAttribute(null, "retention_unit", "s");
                            // Stored under instrument_comments, which Load reads back into
                            // TextualMode.
                            writer.DefineStringAttribute(null, NetCdfInstrumentComments, Instrument.TextualMode.Text);
                            writer.DefineStringAttribute(null, "administrative_comments", Passport.Comment.Text);
                            writer.DefineStringAttribute(null, "experiment_title", Passport.Sample ?? string.Empty);
                            writer.DefineStringAttribute(null, "operator_name", Passport.Analyst);
                            writer.DefineStringAttribute(null, "sample_name", Passport.Sample ?? string.Empty);
                            // The same volume fills both injection volume and sample amount; Load
                            // reads back only sample_injection_volume.
                            if (Passport.Volume != null)
                            {
                                writer.DefineFloatAttribute(null, "sample_injection_volume", (float)Passport.Volume.Value);
                                writer.DefineFloatAttribute(null, "sample_amount", (float)Passport.Volume.Value);
                            }
                            writer.SetFloatVariable("detector_maximum_value", channel.Samples.Any() ? (float)channel.Samples.Max() : float.MaxValue);
                            writer.SetFloatVariable("detector_minimum_value", channel.Samples.Any() ? (float)channel.Samples.Min() : float.MinValue);
                            // Run length is sample count divided by frequency, e.g. 3000 samples
                            // at 5 Hz give 600 s; the sampling interval is the reciprocal of
                            // frequency, here 0.2 s.
                            writer.SetFloatVariable("actual_run_length", (float?)(channel.SamplesCount / channel.Frequency) ?? 1);
                            writer.SetFloatVariable("actual_sampling_interval", (float?)(1 / channel.Frequency) ?? 1);
                            // Model times are in days, and multiplying by 86400 gives seconds,
                            // e.g. 0.001 days becomes 86.4 s; every peak time below uses the same
                            // factor.
                            if (Passport.DeadTime != null) writer.SetFloatVariable("actual_delay_time", (float)(Passport.DeadTime * TimeSpan.FromDays(1).TotalSeconds));
                            for (var i = 0; i < channel.Samples.Length; i++)
                            {
                                writer.SetFloatVariable("ordinate_values", (float)channel.Samples[i], i);
                            }
                            // Peak arrays are indexed by the peak's position in channel.Peaks; a
                            // field that is null in the model is not written at that index.
                            for (var i = 0; i < channel.Peaks.Count; i++)
                            {
                                var peak = (NetCDFPeak)channel.Peaks[i];
                                // The component is found by the peak's ComponentIdRef, and its
                                // name is written as peak_name only when one matches.
                                var component = Components.Cast<NetCDFComponent>().Where(component1 => peak.ComponentIdRef == component1.Id).FirstOrDefault();
                                // The peak start is also written as baseline start, and the end as
                                // baseline stop, so Load, which reads the baseline times, restores
                                // the peak bounds.
                                if (peak.BeginTime != null) writer.SetFloatVariable("peak_start_time", (float)(peak.BeginTime * TimeSpan.FromDays(1).TotalSeconds), i);
                                if (peak.BeginTime != null) writer.SetFloatVariable("baseline_start_time", (float)(peak.BeginTime * TimeSpan.FromDays(1).TotalSeconds), i);
                                if (peak.EndTime != null) writer.SetFloatVariable("peak_end_time", (float)(peak.EndTime * TimeSpan.FromDays(1).TotalSeconds), i);
                                if (peak.EndTime != null) writer.SetFloatVariable("baseline_stop_time", (float)(peak.EndTime * TimeSpan.FromDays(1).TotalSeconds), i);
                                if (peak.BeginResponse != null) writer.SetFloatVariable("baseline_start_value", (float)peak.BeginResponse, i);
                                if (peak.EndResponse != null) writer.SetFloatVariable("baseline_stop_value", (float)peak.EndResponse, i);
                                // Width is end minus start, in seconds, and is written only when
                                // both times exist.
                                if (peak.EndTime != null && peak.BeginTime != null) writer.SetFloatVariable("peak_width", (float)((peak.EndTime - peak.BeginTime) * TimeSpan.FromDays(1).TotalSeconds), i);
                                if (peak.Area != null) writer.SetFloatVariable("peak_area", (float)peak.Area, i);
                                if (peak.Height != null) writer.SetFloatVariable("peak_height", (float)peak.Height, i);
                                if (peak.TopTime != null) writer.SetFloatVariable("peak_retention_time", (float)(peak.TopTime * TimeSpan.FromDays(1).TotalSeconds), i);
                                if (peak.LogIndex != null) writer.SetFloatVariable("retention_index", (float)peak.LogIndex, i);
                                if (peak.Concentration != null) writer.SetFloatVariable("peak_amount", (float)peak.Concentration, i);
                                if (component != null) writer.SetStringVariable("peak_name", component.Name, i);
                            }
                        }
                    }
                    catch (NetCdfException)
                    {
                        EventsLogger.Info(this, @"Не могу создать файл ""{0}""", fileName);
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{83EAA424-B943-4879-9A89-3E8D61C035D2}");
            }
            Path = projectPath;
            return target;
        }

        protected override object SelfToNative(object target, object parentResult)
        {
            return target;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            LoadDictionary.Clear();
            return Reader;
        }

        /// <summary>
        /// Linear interpolation along the baseline between (beginX, beginY) and (endX, endY) at x.
        /// Example: from (0, 10) to (10, 20) at x = 5 gives 15. When both X values are equal, the
        /// slope is taken as zero and beginY is returned.
        /// </summary>
        private static double X2Y(double beginX, double beginY, double endX, double endY, double x)
        {
            var slope = endX - beginX;
            if (Math.Abs(slope - 0d) > Double.Epsilon)
                slope = (endY - beginY) / slope;
            else
                slope = 0d;
            return slope * (x - beginX) + beginY;
        }

        /// <summary>
        /// Fills every part from the file in one pass, not only the element passed in. Passport,
        /// instrument, channels and components are each kept if already set, else taken from
        /// element when its type matches, else created new. IsLoading makes a nested call during
        /// the pass return element untouched instead of loading again. Exceptions are logged, and
        /// element is returned either way.
        /// </summary>
        private T Load<T>(T element) where T : NativeElementBase
        {
            try
            {
                if (IsLoading) return element;
                IsLoading = true;

                try
                {
                    double rt_koef = 1.0 / 60.0; //cdf-файлы должны содержать единицы RT - секунды(s), но для обратной совместимости сохраним флаг "мин."
                    var retUnits = Reader.GetStringAttribute(null, "retention_unit");
                    if (retUnits != null)
                    {
                        if (retUnits.Equals("minutes", StringComparison.InvariantCultureIgnoreCase) ||
                            retUnits.Equals("mins", StringComparison.InvariantCultureIgnoreCase) ||
                            retUnits.Equals("min", StringComparison.InvariantCultureIgnoreCase))
                        {
                            rt_koef = 1; //откат к "мин."
                        }
                    }
                    // For seconds the factor becomes 1/60/1440 = 1/86400, and for minutes 1/1440;
                    // e.g. a stored 120 s becomes about 0.00139 days.
                    rt_koef /= (24.0 * 60.0); //приведение в дни
                    #region == Загрузка паспортной части ==

                    //фабрикуем класс "паспорт"
                    if (_passport == null) _passport = element as NetCDFPassport ?? new NetCDFPassport();

                    _passport.Analyst = Reader.GetStringAttribute(null, "operator_name");
                    _passport.Sample = Reader.GetStringAttribute(null, "sample_name");

                    var injDateTimeStr = Reader.GetStringAttribute(null, "injection_date_time_stamp");
                    // The injection timestamp is used when present. Otherwise the date is parsed
                    // from the file name in the pattern ToNative writes, falling back to the
                    // file's last write time.
                    _passport.Date = string.IsNullOrEmpty(injDateTimeStr) ? 
                        Path.GetDateTime(File.GetLastWriteTime(Path)) : Andi.ParseAsDateTime(injDateTimeStr);

                    //типа вермя жизни паспорта в БД :)
                    ((NetCDFPassportSpecific)_passport.Specific).SamplingDate = _passport.Date;

                    _passport.Number = 0;//"Номер пробы"
                    _passport.Purpose = 0; //"Цель анализа"
                    Date = _passport.Date;
                    _passport.Comment.Text = Reader.GetStringAttribute(null, "administrative_comments"); //"Комментарий"

                    try { _passport.Volume = Reader.GetFloatAttribute(null, "sample_injection_volume"); }
                    catch
                    {
                    } //если на него наткнемся, обвалится все (а нам этого парамерта не так уж и жалко)

                    // A missing variable stays null after scaling, so DeadTime is left without a
                    // value.
                    _passport.DeadTime = Reader.GetFloatVariable("actual_delay_time") * rt_koef;

                    #endregion

                    #region == Загрузка формы прибора ==
                    if (_instrument == null) _instrument = element as NetCDFInstrument ?? new NetCDFInstrument();

                    _instrument.TextualMode.Text = Reader.GetStringAttribute(null, NetCdfInstrumentComments);
                    #endregion

                    #region == Загрузка каналов ==
                    if (_channels == null) _channels = element as NetCDFChannels ?? new NetCDFChannels();
                    if (_components == null) _components = element as NetCDFComponents ?? new NetCDFComponents();

                    // A single channel is added here, matching ToNative, which writes one channel
                    // per file.
                    var channel = Channels.AddItem() as NetCDFChannel;
                    if (channel == null) throw new Exception("Can not create NetCDFChannel");

                    channel.Id = GetNewId();
                    channel.Name = Reader.GetStringAttribute(null, "detector_name"); //формат АНДИ предписывает буквы для обозначения типа детектора, например, ID - flame ionization, и HW - thermal conductivity detector.
                    // The detector ID is looked up by channel name, and a new ID is made when the
                    // helper returns null.
                    channel.DetectorIdRef = Welnovel.Converter.CommonTypes.Helpers.DetectorsHelper.GetId(channel.Name) ?? GetNewId(); //в cdf не было механизма хранения ID детектора
                    channel.Unit = Reader.GetStringAttribute(null, "detector_unit");
                    // The file holds the sampling interval, and its reciprocal is the frequency,
                    // e.g. 0.2 s gives 5 Hz.
                    channel.Frequency = (float)1 / Reader.GetFloatVariable("actual_sampling_interval");

                    var samplesCount = Reader.GetDimensionLength("point_number") ?? 0;
                    channel.SamplesCount = samplesCount;
                    // A missing point_number dimension gives zero samples; sample values missing
                    // from the file become NaN rather than zero.
                    channel.Samples = new double[channel.SamplesCount];

                    //чтение хром. данных
                    for (var i = 0; i < channel.SamplesCount; i++) channel.Samples[i] = Reader.GetFloatVariable("ordinate_values", i) ?? float.NaN;

                    channel.IsIntegrable = true;
                    #endregion

                    #region == Загрузка пиков ==
                    // Without a peak_number dimension the count is null; i < null is then false,
                    // and no peaks are read.
                    var peakCount = Reader.GetDimensionLength("peak_number");
                    for (var i = 0; i < peakCount; i++)
                    {
                        var peak = channel.Peaks.AddItem() as NetCDFPeak;
                        if (peak == null) throw new Exception("Can not create NetCDFPeak");

                        peak.Id = GetNewId();
                        var peakName = Reader.GetStringVariable("peak_name", i);

                        // Peak begin and end come from the baseline times, the same values
                        // ToNative writes for both the peak and baseline times.
                        peak.BeginTime = Reader.GetFloatVariable("baseline_start_time", i) * rt_koef;
                        peak.EndTime = Reader.GetFloatVariable("baseline_stop_time", i)* rt_koef;
                        peak.BeginResponse = Reader.GetFloatVariable("baseline_start_value", i);
                        peak.EndResponse = Reader.GetFloatVariable("baseline_stop_value", i);
                        peak.Area = Reader.GetFloatVariable("peak_area", i);
                        peak.Height = Reader.GetFloatVariable("peak_height", i);
                        peak.Concentration = Reader.GetFloatVariable("peak_amount", i);
                        peak.TopTime = Reader.GetFloatVariable("peak_retention_time", i) * rt_koef;
                        // The apex response is the baseline value at the retention time plus the
                        // height. E.g. with a baseline of 10 at the start and 20 at the end, an
                        // apex halfway and a height of 3, the result is 18. Missing times or
                        // responses count as zero here, and a null height makes the result null.
                        peak.TopResponse = X2Y(peak.BeginTime??0d, peak.BeginResponse??0d, peak.EndTime??0d, peak.EndResponse??0d, peak.TopTime??0d) + peak.Height;
                        // retention_index fills both the linear and the logarithmic index.
                        peak.LineIndex = peak.LogIndex = Reader.GetFloatVariable("retention_index", i);

                        // Each named peak gets a new component, linked by ID and carrying the
                        // channel's detector and the peak's time and indexes; unnamed peaks get no
                        // component.
                        if (!string.IsNullOrEmpty(peakName))
                        {
                            var component = (NetCDFComponent)_components.AddItem();

                            component.Name = peakName;
                            component.Id = GetNewId();
                            peak.ComponentIdRef = component.Id;
                            component.DetectorIdRef = channel.DetectorIdRef;
                            component.Time = peak.TopTime;
                            component.LineIndex = peak.LineIndex;
                            component.LogIndex = peak.LogIndex;
                        }
                    }
                    #endregion
                }
                finally
                {
                    // Runs on success and on failure: the reader is closed, and IsLoading is
                    // cleared so a later call can load again.
                    if (Reader != null) Reader.Close();
                    IsLoading = false;
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{B621C6D8-028A-4804-8FB1-4FAB5FCE686B}", false);
            }
            return element;
        }

        protected bool IsLoading { get; set; }

        public override string PluginId
        {
            get { return "NetCDF"; }
        }

        /// <summary>
        /// Setting the cache to null makes Reader open TmpSource again on its next use.
        /// </summary>
        protected override void CloseSource(object source, object parentResult)
        {
            if (_reader == null) return;
            _reader.Close();
            _reader = null;
        }

        protected override string GetFormatId()
        {
            return PluginId;
        }

        protected override string GetVersion()
        {
            return "1";
        }

        protected override PassportBase GetPassportInstance()
        {
            return Load(new NetCDFPassport());
        }

        protected override InstrumentBase GetInstrumentInstance()
        {
            return Load(new NetCDFInstrument());
        }

        /// <summary>
        /// Processing and events are not read from the file; a dummy is returned for each.
        /// </summary>
        protected override ProcessingBase GetProcessingInstance()
        {
            return new ProcessingDummy();
        }

        protected override ComponentsBase GetComponentsInstance()
        {
            return Load(new NetCDFComponents());
        }

        protected override ChannelsBase GetChannelsInstance()
        {
            return Load(new NetCDFChannels());
        }

        protected override EventsBase GetEventsInstance()
        {
            return new EventsDummy();
        }

        public override List<string> AvailablePurposes
        {
            get { return _availablePurposes ?? (_availablePurposes = Enumerable.Repeat("Анализ", 1).ToList()); }
        }

        /// <summary>
        /// Возвращает паспортные данные из файла данных
        /// </summary>
        protected override Passport GetPassportData()
        {
            // Opens its own reader on Path, separate from the cached one, and reads only the
            // header fields. A missing file gives an empty passport, and any error marks the
            // passport invalid.
            var result = new Passport();
            try
            {
                if (!File.Exists(Path))
                    return result;

                using (var reader = new NetCdfReader(Path))
                {
                    result.Analyst = reader.GetStringAttribute(null, "operator_name");
                    result.Sample = reader.GetStringAttribute(null, "sample_name");
                    var injDateTimeStr = reader.GetStringAttribute(null, "injection_date_time_stamp");
                    result.Date = string.IsNullOrEmpty(injDateTimeStr) ?
                        Path.GetDateTime(File.GetLastWriteTime(Path)) : Andi.ParseAsDateTime(injDateTimeStr);

                    // Number and purpose are not read from the file: a fixed number and the first
                    // available purpose are used.
                    result.Number = new ChromatogramNumber() { Value = "Б/Н" };
                    result.Purpose = AvailablePurposes[0];
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{BF54A2FA-E952-4DC4-BB62-E25DFC19AB72}", false);
                result.IsValid = false;
            }
            return result;
        }
    }
   
}
