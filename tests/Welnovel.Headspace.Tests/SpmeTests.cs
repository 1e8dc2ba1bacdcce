using System;
using AsHeadSpaceSPME;
using Welnovel.Panel.Common;
using Xunit;

namespace Welnovel.Headspace.Tests
{
    public class SpmeTests
    {
        // AsHeadSpaceSPME: the SPME temperature frame (two leading bytes, then set and current cleaning and
        // thermostat temperatures in tenths and the shaker speed set and current) fills the
        // thermostat and shaker parameters registered with the host: Measured from the current
        // value, Controlled from the set value; a short frame changes nothing.
        [Fact]
        public void TemperatureFrameFillsTheThermostatAndShakerParameters()
        {
            var thermo = new Param("SPME", 1, "SPMEThermoTemp", new ParamInfo("SPME", "SPMEThermoTemp", new DeviceInfo("SPME", DeviceCategory.None)));
            var shaker = new Param("SPME", 1, "SPMEShaker", new ParamInfo("SPME", "SPMEShaker", new DeviceInfo("SPME", DeviceCategory.None)));
            var parameters = new[]
            {
                new SPMEParameter(thermo, SPMEParamId.ThermoTemp, p => p.Measured, (p, v) => p.Measured = v),
                new SPMEParameter(thermo, SPMEParamId.ThermoTempSet, p => p.Controlled, (p, v) => p.Controlled = v),
                new SPMEParameter(shaker, SPMEParamId.ShakerSpeed, p => p.Measured, (p, v) => p.Measured = v),
                new SPMEParameter(shaker, SPMEParamId.ShakerSpeedSet, p => p.Controlled, (p, v) => p.Controlled = v),
            };
            var frame = new byte[2];
            foreach (short v in new short[] { 2000, 1995, 805, 798, 300, 290 })
                frame = Concat(frame, BitConverter.GetBytes(v));

            Assert.True(SPMECadrParser.ParseTempCadr(frame, parameters));
            Assert.Equal(79.8, Convert.ToDouble(thermo.Measured), 6);
            Assert.Equal(80.5, Convert.ToDouble(thermo.Controlled), 6);
            Assert.Equal(290.0, Convert.ToDouble(shaker.Measured), 6);
            Assert.Equal(300.0, Convert.ToDouble(shaker.Controlled), 6);

            Assert.False(SPMECadrParser.ParseTempCadr(new byte[10], parameters));
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            var r = new byte[a.Length + b.Length];
            a.CopyTo(r, 0);
            b.CopyTo(r, a.Length);
            return r;
        }
    }
}
