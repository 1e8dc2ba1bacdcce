using System;
using System.Collections.Generic;
using ASCommon.Classes;
using Welnovel.Common.CadrWrapper;
using Welnovel.Panel.Periphery.TDS.Classes;
using Xunit;

namespace Welnovel.OtherPeriphery.Tests
{
    public class TdsTests
    {
        /// <summary>
        /// The old TDS plugin (AuxillaryDevices.TDS, TDSPlugin.ProcessDataFromPeriphery) relays the device's status frame
        /// (6, then the temperatures, flows, voltages and pressure in tenths, then state and readiness)
        /// into the host parameters it registered, through TDSParameterCadr and ParamWrapper. TDSPlugin
        /// and TDSModel themselves load WPF types, which Mono cannot.
        /// </summary>
        [Fact]
        public void StatusFrameIsRelayedIntoTheRegisteredParameters()
        {
            var frame = new byte[33];
            frame[0] = 6;
            BitConverter.GetBytes((short)2505).CopyTo(frame, 1);
            BitConverter.GetBytes((short)-15).CopyTo(frame, 29);
            frame[32] = 1;
            var values = new Dictionary<TDSParams, object>();
            var wrappers = new List<ParamWrapper>();
            foreach (var id in new[] { TDSParams.TempTrap, TDSParams.PressureTrash, TDSParams.Ready })
                wrappers.Add(new ParamWrapper(id, () => values[id], value => values[id] = value));

            var cadr = new TDSParameterCadr();
            cadr.GetDataFrom(frame);
            cadr.SetValuesToCollection(wrappers);

            Assert.Equal(250.5, Convert.ToDouble(values[TDSParams.TempTrap]), 3);
            Assert.Equal(-1.5, Convert.ToDouble(values[TDSParams.PressureTrash]), 3);
            Assert.Equal(1, Convert.ToInt32(values[TDSParams.Ready]));
        }
    }
}
