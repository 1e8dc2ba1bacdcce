/*
 * Keeps a chromatograph's channel collection in step with the instrument's parameter collection.
 * The constructor merges the current parameters into the channels and subscribes to collection
 * changes. Added parameters are merged again; removed ones leave their channels in place but
 * unbound. Channels are found and created by the parameter id string, so a parameter that returns
 * with the same id is rebound to its existing channel. Dispose drops the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using ChannelDataFormat = Welnovel.Panel.IPC.ChannelDataFormat;

namespace Welnovel.Panel.Analysing
{
    public class ChromatographState<T> : NotifyPropertyChanged, IDisposable
    {
        private readonly IndexedObservableCollection<string, ChromatographChannel> _channels;
        private IInstrument2 _instrument;
        private GcDevices _gcDevices;
        private readonly SynchronizedObservableCollection<Param> _gcParameters;

        public IInstrument2 Instrument
        {
            get { return _instrument; }
            set { SetProperty(ref _instrument, value); }
        }

        public GcDevices GcDevices
        {
            get { return _gcDevices; }
            private set { SetProperty(ref _gcDevices, value); }
        }

        public SynchronizedObservableCollection<Param> GcParameters
        {
            get { return _gcParameters; }
        }

        public IndexedObservableCollection<string, ChromatographChannel> Channels
        {
            get { return _channels; }
        }

        public ChromatographState(IInstrument2 instrument, IndexedObservableCollection<string, ChromatographChannel> channels, T owner)
        {
            Owner = owner;
            _channels = channels;
            Instrument = instrument;
            // Built before the null check, so GcDevices exists even when the instrument has no
            // parameter collection; in that case GcParameters stays null and no handler is
            // attached.
            GcDevices = new GcDevices(instrument.Params);
            if (instrument.Params == null)
            {
                return;
            }
            _gcParameters = new SynchronizedObservableCollection<Param>(instrument.Params);
            MergeChannels(instrument.Params, _channels);
            // Removing the handler first keeps it from being attached twice to the same
            // collection.
            instrument.Params.CollectionChanged -= ParamsCollectionChanged;
            instrument.Params.CollectionChanged += ParamsCollectionChanged;
        }

        public T Owner { get; private set; }

        private void ParamsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                var o = e.NewItems.OfType<Param>().ToArray();
                MergeChannels(o, _channels);
            }
            // Channels are not removed here; only those bound to a removed parameter have their
            // Param cleared, so a later add with the same id can reattach them.
            if (e.OldItems != null)
            {
                var pressureParam = e.OldItems.OfType<Param>().Any(p => p.Id.DeviceId == "PressureSensor");
                var parameters = e.OldItems.OfType<Param>().ToArray();
                _channels.SelectMany(
                    channel => parameters,
                    (channel, param) => new { channel, param })
                    .Where(a => a.channel.Param == a.param)
                    .Select(a => a.channel)
                    .ToArray()
                    .ProcessAll(ch => ch.Param = null);
            }
        }

        public void MergeChannels(IEnumerable<Param> parameters, IndexedObservableCollection<string, ChromatographChannel> channels)
        {
            // All channel reads and writes go through PanelThreadHelper.Invoke, whether the call
            // comes from the constructor or from a collection change event.
            PanelThreadHelper.Invoke(() =>
            {
                var hasPressure = parameters.Any(p => p.Id.DeviceId == "PressureSensor");
                // Only parameters flagged IsChannel get channels.
                foreach (var param in parameters.Where(p => p.Info.Category.HasFlag(ParamCategory.IsChannel)).ToArray())
                {
                    // The indexer returns null for a missing id, and that null is the signal to
                    // create the channel under that id.
                    var channel = channels[param.Id.ToString()];
                    if (channel == null)
                    {
                        channel = channels[param.Id.ToString()] = new ChromatographChannel { Id = param.Id.ToString(), Param = param };
                    }
                    // Also rebinds an existing channel that was unbound when its parameter was
                    // removed.
                    channel.Param = param;
                    // Float params are stored as single; every other type as double.
                    channel.DataFormat = channel.Param.Info.Type == typeof(float) ? ChannelDataFormat.Single : ChannelDataFormat.Double;
                }
            });
        }

        public void Dispose()
        {
            // Nothing was subscribed when Params was null, so there is nothing to detach.
            if (Instrument == null || Instrument.Params == null)
            {
                return;
            }
            Instrument.Params.CollectionChanged -= ParamsCollectionChanged;
        }

    }
}
