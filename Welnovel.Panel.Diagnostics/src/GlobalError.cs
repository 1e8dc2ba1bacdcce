/*
 * Loads a list of diagnostic params from the instrument settings and polls them once a second on a
 * timer. It writes their combined error bits into the global error bus of the configured channel
 * under the Panel owner. Edits to the list are saved back into the same settings as a serialized
 * string and announced through SettingsChanged. _ownBits remembers what the last poll raised. A
 * later poll, Reset or channel switch can then clear exactly these bits and leave the other bits
 * of the bus value as they were.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Welnovel.GlobalError.Storage;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Diagnostics
{
    public class GlobalError : NotifyPropertyChanged, IDisposable
    {
        private readonly InstrumentSettings _settings;
        private readonly IInstrument _instrument;
        private readonly Func<IScheduler> _scheduler;
        private readonly Func<bool> _needUpdate;
        private const int UpdateInterval = 1000;
        private Timer _updateTimer;
        private ObservableCollection<DiagnosticParam> _diagnosticParams = new ObservableCollection<DiagnosticParam>();
        private readonly ChangeTracker _tracker;

        public GlobalError(InstrumentSettings settings, IInstrument instrument, Func<IScheduler> scheduler, Func<bool> needUpdate = null)
        {
            _settings = settings;
            _instrument = instrument;
            _scheduler = scheduler;
            // A null predicate means every tick updates.
            _needUpdate = needUpdate == null ? () => true : needUpdate;

            // A missing or unreadable stored list yields an empty one; a read failure is logged,
            // not thrown.
            var data = settings["GlobalError"];
            if (data == null)
                DiagnosticParams = new ObservableCollection<DiagnosticParam>();
            else
            {
                try
                {
                    DiagnosticParams = Serializer.DeserializeFromString<ObservableCollection<DiagnosticParam>>(data);
                }
                catch (Exception exception)
                {
                    EventsLogger.Error(this, exception, "{1257F370-CBB7-4178-A768-BB89E792B33D}");
                    DiagnosticParams = new ObservableCollection<DiagnosticParam>();
                }
            }
            // The tracker is built over the collection created above. DiagnosticParams is assigned
            // only in this constructor, so the tracker and the property always refer to the same
            // list.
            _tracker = new ChangeTracker(DiagnosticParams, null, null, 50);
            _tracker.Changed += ParamsChanged;
        }

        public void StartUpdate()
        {
            // Disposing any earlier timer first means repeated calls leave a single timer.
            StopUpdate();
            _updateTimer = new Timer( Update );
            // The first poll runs at once, then every UpdateInterval milliseconds on a thread-pool
            // thread.
            _updateTimer.Change( 0, UpdateInterval );
        }

        public void StopUpdate()
        {
            if (_updateTimer != null)
            {
                _updateTimer.Dispose();
                _updateTimer = null;
            }
        }

        private void Update( object state )
        {
            // A skipped tick leaves both the bus and _ownBits untouched.
            if (!_needUpdate( ))
                return;

            var bus = GlobalErrorsBuses.Instance.Get( Channel );
            if (bus == null)
                return;

            var errorBits = 0U;
            // Iterates a copy, so changes to the collection during the loop do not break
            // enumeration.
            foreach (var param in DiagnosticParams.ToArray())
            {
                // Inactive params are not asked at all, so their own timing state is not updated.
                param.IsError = param.IsActive && param.GetIsError( _instrument, _scheduler( ) );
                if (param.IsError)
                    errorBits |= (uint)param.Bit;
            }

            // Clears every bit any param is configured with plus what this object raised last
            // time. A bit left by a removed param or a changed Bit therefore also drops.
            var clearBits = GetParamsBits() | _ownBits;
            // Example: params on Bit0 and Bit3, last raised bits 8, bus value 25 with bit 4 set
            // elsewhere, and now only Bit0 fails. clearBits is 9, 25 & ~9 is 16, and the result is
            // 17.
            bus.Update(GlobalErrorOwner.Panel, current => (current & ~clearBits) | errorBits);
            // Remembered for the next tick and for ClearOwnBits.
            _ownBits = errorBits;
        }

        private uint GetParamsBits()
        {
            return DiagnosticParams.ToArray().Aggregate(0U, (bits, param) => bits | (uint) param.Bit);
        }

        public void Reset()
        {
            ClearOwnBits( Channel );
        }

        /// <summary>
        /// Takes the channel as an argument instead of reading Channel, so the setter can clear the
        /// old channel.
        /// </summary>
        private void ClearOwnBits( int channel )
        {
            var bus = GlobalErrorsBuses.Instance.Get( channel );
            var clearBits = GetParamsBits() | _ownBits;
            // Forgotten before the bus check, so it is reset even when no bus exists.
            _ownBits = 0;
            if (bus != null)
                bus.SetBits( GlobalErrorOwner.Panel, clearBits, false );
        }

        private uint _ownBits;

        public ObservableCollection< DiagnosticParam > DiagnosticParams
        {
            get { return _diagnosticParams; }
            private set { _diagnosticParams = value; }
        }

        public void Dispose()
        {
            if (_updateTimer != null)
                _updateTimer.Dispose();

            _tracker.Changed -= ParamsChanged;
            _tracker.Dispose();
        }

        private void ParamsChanged( object sender, EventArgs e )
        {
            // The whole list is rewritten on each change, not just the edited param.
            _settings["GlobalError"] = Serializer.SerializeToStrig( DiagnosticParams );
            RaiseSettingsChanged();
        }

        public event Action SettingsChanged;
        private void RaiseSettingsChanged()
        {
            var settingsChanged = SettingsChanged;
            if (settingsChanged != null)
                settingsChanged( );
        }

        public int Channel
        {
            get
            {
                int channel;
                // A missing or non-numeric setting falls back to channel 0.
                if (int.TryParse( _settings["GlobalErrorChannel"], out channel ))
                    return channel;

                return 0;
            }
            set
            {
                // Read before overwriting, since the getter reads the same setting.
                var oldChannel = Channel;
                _settings["GlobalErrorChannel"] = value.ToString( );
                RaisePropertyChanged( ChannelPropertyName );
                RaiseSettingsChanged( );

                // Polling moves to the new channel, so without this the bits raised on the old one
                // would stay set there.
                if (oldChannel != value)
                    ClearOwnBits( oldChannel );
            }
        }
        public const string ChannelPropertyName = "Channel";
    }
}
