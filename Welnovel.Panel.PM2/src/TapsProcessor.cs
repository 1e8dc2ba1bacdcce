/*
 * Manages the taps of one channel. It owns a TapsPacket and a TapsStatePacket, and on each state
 * update it adds instrument devices that match the TapsConfig flags. A sampling valve, thermostat
 * and methanizer are created only when their flags are set; three switching taps, numbered 1 to 3,
 * are always added. Null checks and tap-number checks keep repeated updates from adding
 * duplicates, and a device stays until Dispose even if a later update clears its flag. Packets
 * exposes both packets to the caller, and Dispose unsubscribes and removes the devices.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2.Model;

#endregion

namespace Welnovel.Panel.PM2
{
    internal class TapsProcessor : IDisposable
    {
        #region Fields

        private readonly PowerLimitingPacket _powerLimitingPacket;
        private readonly ConfigPacket _configPacket;
        private readonly Instrument _instrument;
        private readonly TapsStatePacket _tapsStatePacket;
        private TapsThermostat _tapsThermostat;
        private Methanizer _methanizer;
        internal SamplingValve _samplingValve;
        private readonly TapsPacket _tapsPacket;
        private readonly List<SwitchingTap> _switchingTaps = new List<SwitchingTap>();

        #endregion

        #region Constructors

        /// <summary>
        /// The instrument must be an Instrument. Otherwise the as-cast leaves _instrument null, and
        /// the first device creation dereferences null.
        /// </summary>
        public TapsProcessor(IInstrument instrument, byte channel, PowerLimitingPacket powerLimitingPacket, ConfigPacket configPacket)
        {
            _powerLimitingPacket = powerLimitingPacket;
            _configPacket = configPacket;
            _instrument = instrument as Instrument;
            _tapsPacket = new TapsPacket { Channel = channel };
            _tapsStatePacket = new TapsStatePacket { Channel = channel };
            _tapsStatePacket.Updated += TapsStateUpdated;
        }

        private void TapsStateUpdated(object sender, EventArgs e)
        {
            // An update whose channel is 0xFF is ignored and creates no devices.
            if (_tapsStatePacket.Channel == 0xFF) return;
            // Either the automatic flag or the heated flag is enough to create the sampling valve.
            if (_tapsStatePacket.TapsConfig.HasFlag(TapsConfig.IsSamplingValveAutomatic) ||
                _tapsStatePacket.TapsConfig.HasFlag(TapsConfig.IsSamplingValveHeated))
            {
                if (_samplingValve == null)
                    _samplingValve = _instrument.AddDevice(() => new SamplingValve(_instrument, _tapsStatePacket,
                        _tapsStatePacket.Channel, _tapsPacket, _powerLimitingPacket, _configPacket));
            }
            if (_tapsStatePacket.TapsConfig.HasFlag(TapsConfig.IsSwitchingValveHeated) && _tapsThermostat == null)
                _tapsThermostat = _instrument.AddDevice(
                    () => new TapsThermostat(_instrument, _tapsStatePacket, _tapsPacket, _powerLimitingPacket));
            if (_tapsStatePacket.TapsConfig.HasFlag(TapsConfig.MethanizerPresent) && _methanizer == null)
                _methanizer = _instrument.AddDevice(
                    () => new Methanizer(_instrument, _tapsStatePacket, _tapsPacket, _powerLimitingPacket));
            // Each tap number is checked separately, so only the taps still missing are added.
            if (_switchingTaps.All(st => st.Number != 1))
                _switchingTaps.Add(_instrument.AddDevice(() => new SwitchingTap(_instrument, 1, _tapsStatePacket, _tapsPacket, _configPacket,_tapsStatePacket.Channel)));
            if (_switchingTaps.All(st => st.Number != 2))
                _switchingTaps.Add(_instrument.AddDevice(() => new SwitchingTap(_instrument, 2, _tapsStatePacket, _tapsPacket, _configPacket, _tapsStatePacket.Channel)));
            if (_switchingTaps.All(st => st.Number != 3))
                _switchingTaps.Add(_instrument.AddDevice(() => new SwitchingTap(_instrument, 3, _tapsStatePacket, _tapsPacket, _configPacket, _tapsStatePacket.Channel)));
        }

        /// <summary>
        /// Yields the command packet first and the state packet second.
        /// </summary>
        public IEnumerable<IPacket<byte>> Packets
        {
            get
            {
                yield return _tapsPacket;
                yield return _tapsStatePacket;
            }
        }

        /// <summary>
        /// Unsubscribing first stops a late update from adding devices that would then never be
        /// removed.
        /// </summary>
        public void Dispose()
        {
            _tapsStatePacket.Updated -= TapsStateUpdated;
            _instrument.RemoveDevice(_switchingTaps.OfType<IDevice<byte>>().ToArray());
            _instrument.RemoveDevice(_tapsThermostat, _methanizer, _samplingValve);
        }

        #endregion
    }
}
