/*
 * Replays a recorded instrument stream, optionally gzip-compressed, through a plugin's instrument
 * object and saves what it measured as a chromatogram package. Convert reads an optional duration
 * from the stream's tail. It then connects the instrument to a StreamClient over the data and
 * blocks until the instrument disconnects. Meanwhile ParamsCollectionChanged turns each new
 * parameter into a channel, and AddChannelSamples appends its measured values and rearms a
 * one-shot timer that disconnects after 100 ms without samples. FilterParams then drops sparse
 * channels, and the AdjustFrequency overloads set each channel's sample rate before serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using PluginFactory = Welnovel.Panel.Common.PluginFactory;

namespace Welnovel.Panel.LogConverter
{
    public class Converter
    {
        private ChromatogramPackage _package;
        private IInstrument _instrument;
        /// <summary>
        /// Watchdog that ends the replay: it is created unarmed and rearmed by AddChannelSamples
        /// for 100 ms after each sample.
        /// </summary>
        private System.Threading.Timer _updateTimer;
        /// <summary>
        /// Snapshot of the instrument's parameters taken when the watchdog fires, used for
        /// frequency lookups after disconnection; it stays an empty list if the watchdog never
        /// fired.
        /// </summary>
        private ICollection<Param> _cachedParams = new List<Param>();

        /// <summary>
        /// Writes filename + ".chrx", so "run.log.gz" gives "run.log.gz.chrx", and returns true. It
        /// returns false for a missing plugin or instrument, data of 10 bytes or less, or any
        /// exception, which is logged.
        /// </summary>
        public bool Convert(string filename, string pluginId)
        {
            try
            {
                var plugin = PluginFactory.Panels[pluginId];
                if (plugin == null)
                    return false;
                _instrument = plugin.GetInstrument();
                if (_instrument == null)
                    return false;
                _instrument.Initialize(new InstrumentSettings());
                // With no due time the timer stays idle until the first sample arms it; the
                // callback copies the parameters before disconnecting, and the disconnect releases
                // the wait below.
                _updateTimer = new System.Threading.Timer(state =>
                    {
                        _cachedParams = _instrument.Params.ToArray();
                        EventsLogger.Info(this, "Отключение по таймеру");
                        _instrument.Disconnect();
                    });
                _package = new ChromatogramPackage();
                var duration = 0.0;
                // The match is exact and case-sensitive, so only a lowercase ".gz" extension is
                // decompressed.
                var gzip = string.Equals(Path.GetExtension(filename), ".gz");
                using (var outerStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    Stream innerStream;
                    if (gzip)
                    {
                        // The data is buffered in memory because the tail check needs Length and
                        // seeking, which GZipStream does not support.
                        innerStream = new MemoryStream();
                        using (var gStream = new GZipStream(outerStream, CompressionMode.Decompress))
                        {
                            gStream.CopyTo(innerStream);
                        }
                    }
                    else
                        innerStream = outerStream;
                    // The tail is a 10-byte record: a 0xC0 marker, an 8-byte double duration and
                    // one unread byte. For a 1000-byte stream the marker is at offset 990 and the
                    // duration at 991 to 998.
                    if (innerStream.Length <= 10)
                        return false;
                    innerStream.Position = innerStream.Length - 10;
                    if (StreamHelper.ReadBytes(innerStream, 1)[0] == 0xC0)
                    {
                        var buffer2 = new byte[8];
                        innerStream.Read(buffer2, 0, buffer2.Length);
                        duration = BitConverter.ToDouble(buffer2, 0);
                    }
                    // Rewound so the client replays from the start; a buffered gzip stream would
                    // otherwise still sit at its end after CopyTo.
                    innerStream.Position = 0;
                    var finish = new System.Threading.ManualResetEvent(false);
                    _instrument.Params.CollectionChanged += ParamsCollectionChanged;
                    // The disconnect handler too, because the watchdog may disconnect before Connect
                    // returns.
                    _instrument.ConnectedStateChanged += delegate
                    {
                        if (!_instrument.IsConnected)
                            finish.Set();
                    };
                    var client = new StreamClient(innerStream);
                    client.OnProgress += OnProgress;
                    _instrument.Connect(client);
                    // Blocks until the instrument reports it is disconnected, normally from the
                    // watchdog callback on a thread-pool thread.
                    finish.WaitOne();
                }
                FilterParams(_package.Chromatogram);
                AdjustFrequency(_package.Chromatogram, _cachedParams, duration);
                ChromatogramPackageSerializer.Serialize(_package, filename + ".chrx", DataFormat.Xml, ChromatogramPackageDepth.FullPackage, CompressionOption.Normal);
                return true;
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{F992608F-78BD-40B5-A820-204E6F55DFDE}");
                return false;
            }
        }

        public event Action<double> Progress;

        /// <summary>
        /// Copying the delegate to a local first keeps a handler removed between the check and the
        /// call from causing a null invocation.
        /// </summary>
        protected virtual void RaiseProgress(double obj)
        {
            var handlers = Progress;
            if (handlers != null) 
                handlers(obj);
        }

        private void OnProgress(double obj)
        {
            RaiseProgress(obj);
        }
        
        /// <summary>
        /// Channels are matched by name ignoring case, so a parameter whose name matches an
        /// existing channel feeds that channel. New channels start at frequency 10, which
        /// AdjustFrequency later replaces.
        /// </summary>
        private void ParamsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;
            foreach (var newParam in e.NewItems.OfType<Param>())
            {
                var channelName = GetChannelName(newParam);
                var firstOrDefault = _package.Chromatogram.Channels.FirstOrDefault(ch => string.Equals(ch.Name, channelName, StringComparison.InvariantCultureIgnoreCase));
                if (firstOrDefault == null)
                {
                    firstOrDefault = new Channel
                        {
                            Name = channelName,
                            IsIntegrable = newParam.Info.Integrable,
                            Tag = newParam,
                            Samples =
                                {
                                    Frequency = 10,
                                    Data = new List<double>()
                                }
                        };
                    _package.Chromatogram.Channels.Add(firstOrDefault);
                }
                AddChannelSamples(firstOrDefault, newParam);
                // The lambda captures the channel found or created above, so each later change of
                // Measured appends that parameter's values to the same channel.
                newParam.PropertyChanged += (o, args) =>
                    {
                        if (args.PropertyName != "Measured") 
                            return;
                        var param1 = (Param)o;
                        AddChannelSamples(firstOrDefault, param1);
                    };
            }
        }

        /// <summary>
        /// For device "Pump", number 1, id "P" and no info name the result is "Pump-1-P"; id "S"
        /// would give "Pump-1".
        /// </summary>
        private string GetChannelName(Param param)
        {
            return param.Id.ParamId == "S" ? 
                string.Format("{0}-{1}", param.Info.Device.Name, param.Id.DeviceNumber) :
                string.Format("{0}-{1}-{2}", param.Info.Device.Name, param.Id.DeviceNumber, string.IsNullOrEmpty(param.Info.Name) ? param.Id.ParamId : param.Info.Name);
        }

        private void AddChannelSamples(Channel channel, Param param)
        {
            foreach (var value in param.GetValues<double>(p => p.Measured))
            {
                channel.Samples.Data.Add(value);
                // Each value pushes the watchdog back to 100 ms from now with no repeat.
                _updateTimer.Change(100, 0);
            }
        }

        /// <summary>
        /// Iterates over a copy so removal is allowed. Kept channels are renamed from the
        /// parameter's current info; channels without a Param tag are left as they are.
        /// </summary>
        private void FilterParams(Chromatogram.Model.Chromatogram chromatogram)
        {
            foreach (var channel in chromatogram.Channels.ToArray())
            {
                var param = channel.Tag as Param;
                if (param == null)
                    continue;
                if (param.Info.Integrable || param.Info.Category.HasFlag(ParamCategory.Function) || channel.Samples.Data.Count > 10)
                {
                    channel.Name = GetChannelName(param);
                }
                else
                {
                    chromatogram.Channels.Remove(channel);
                }
            }
        }

        /// <summary>
        /// Non-integrable channels are spread over the first integrable channel's duration if one
        /// exists, else over the trailer duration when positive, else given a rate from the
        /// parameters.
        /// </summary>
        private void AdjustFrequency(Chromatogram.Model.Chromatogram chromatogram, ICollection<Param> @params, double duration)
        {
            chromatogram.Channels.Where(ch => ch.IsIntegrable).ProcessAll(ch => AdjustFrequency(ch, @params));
            var integrableChannel = chromatogram.Channels.FirstOrDefault(ch => ch.IsIntegrable);
            if (integrableChannel == null)
            {
                if (duration > 0)
                {
                    chromatogram.Channels.Where(ch => !ch.IsIntegrable).ProcessAll(ch => AdjustFrequency(ch, duration));
                }
                else
                    chromatogram.Channels.Where(ch => !ch.IsIntegrable).ProcessAll(ch => AdjustFrequency(ch, @params));
            }
            else
                chromatogram.Channels.Where(ch => !ch.IsIntegrable).ProcessAll(ch => AdjustFrequency(ch, integrableChannel.Samples.DurationTime));
        }

        private void AdjustFrequency(Channel channel, ICollection<Param> @params)
        {
            var param = @params.FirstOrDefault(p => channel.Name == GetChannelName(p));
            channel.Samples.Frequency = GetFrequency(param, @params);
        }

        private void AdjustFrequency(Channel channel, double time)
        {
            // Spreads the samples evenly over time: 600 samples with time 5 give 600 / 5 / 60 = 2.
            channel.Samples.Frequency = channel.Samples.Data.Count / time / 60;
        }

        /// <summary>
        /// Order: no parameter gives 2, a non-integrable one its own Freq, an IAllwaysWritableParam
        /// its Frequency; then a "Freq" parameter on the same device and number, a "Frequency" enum
        /// parameter, and finally the own Freq. A Freq of zero becomes 2.
        /// </summary>
        private double GetFrequency(Param param, ICollection<Param> @params)
        {
            if (param == null)
                return 2;
            if (!param.Info.Integrable)
                return Math.Abs(param.Info.Freq - 0) < double.Epsilon ? 2 : param.Info.Freq;
            if (param is IAllwaysWritableParam)
                return ((IAllwaysWritableParam)param).Frequency;

            var calFreqParam = @params.FirstOrDefault(p => p.Id.DeviceId == param.Id.DeviceId
                && p.Id.DeviceNumber == param.Id.DeviceNumber
                && p.Id.ParamId == "Freq");

            var writeFreqParam = @params.FirstOrDefault(p => p.Id.DeviceId == param.Id.DeviceId
                && p.Id.DeviceNumber == param.Id.DeviceNumber
                && p.Id.ParamId == "Frequency");

            if (calFreqParam != null)
                return calFreqParam.GetValue<double>(p => p.Assigned);
            if (writeFreqParam != null)
                return GetFrequencyValue(writeFreqParam);
            return Math.Abs(param.Info.Freq - 0) < double.Epsilon ? 2 : param.Info.Freq;
        }

        /// <summary>
        /// Enum names are parsed as invariant numbers and indexed by the assigned value: names "1",
        /// "2.5", "10" with index 1 give 2.5, index 5 gives 5 itself. Any parse or index failure
        /// gives NaN.
        /// </summary>
        private double GetFrequencyValue(Param param)
        {
            try
            {
                if (param == null)
                    return double.NaN;
                var info = param.Info as EnumInfo;
                if (info == null)
                    return double.NaN;
                var values = info.Names.Select(n => System.Convert.ToDouble(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                var index = System.Convert.ToInt32(param.Assigned);
                return index >= values.Length ? index : values[index];
            }
            catch
            {
                return double.NaN;
            }
        }
    }
}
