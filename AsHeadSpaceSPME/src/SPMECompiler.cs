/*
 * Turns one vial and its method into a byte program for the autosampler. It finds the method by
 * the vial's MethodId, then drives a UASCompiler through thermostatting with shaking, fibre
 * extraction in the vial, desorption in the evaporator with a GC start, an optional fibre clean,
 * and a final cassette move. The result is the compiler's stream contents; an unknown method gives
 * an empty array.
 */
using System;
using Welnovel.Panel.Periphery.ASCommon;
using System.Linq;
using System.IO;
using Welnovel.Panel.Periphery.ASHeadSpace;

namespace AsHeadSpaceSPME
{
    public static class SPMECompiler
    {
        private const ushort ZeroPos = 0;
        /// <summary>
        /// Cassette position used only for the cleaning step, as opposed to ZeroPos used at the
        /// start and end.
        /// </summary>
        private const ushort NeedleThermostatPos = 0xFFFF;
        private const Byte DefCarretSpeed = 4;
        private const byte DefPistonSpeed = 4;
        /// <summary>
        /// Fixed carriage depths; the stage depths a user enters are split into this carriage part
        /// plus a piston move for the remainder.
        /// </summary>
        private const double DefVialDepth = 7;
        private const double DefEvaporatorDepth = 23;
        private const double DefCleanDepth = 31;

        #region Methods: Public

        public static byte[] Compile(SPMEModel model, SPMEVial vial)
        {
            var method = model.Methods.FirstOrDefault(a => a.Id == vial.MethodId);
            // No matching method yields an empty program rather than null.
            if (method == null)
                return new byte[0];

            var c = new UASCompiler();

            c.StartSequence();

            var thermo = method.Thermostat;
            var shaker = method.Shaker;
            var extraction = method.Extraction;
            var desorbtion = method.Desorbtion;
            var clean = method.Clean;

            c.SetThermostatTemperature(thermo.Temperature.Value);
            c.MoveVialToIncubator(vial.VialNumber, 1);
            c.MoveCassete(ZeroPos);
            // NaN makes the Shaker extension below use the stage's own frequency; extraction later
            // forces 250 instead.
            c.Shaker(shaker,double.NaN);
            // Stage times are multiplied by 60, so the default thermostat time of 5 becomes
            // WaitTime(300).
            c.WaitTime(thermo.Time.Value * 60);
            c.ShakerOff();
            c.MoveToIncubator(1);
            c.MoveCarretByDepth(DefVialDepth,DefCarretSpeed);
            // The piston covers the depth beyond the carriage: default extraction depth 22 minus 7
            // gives a 15 move.
            MovePiston(c, extraction.VialDepth.Value - DefVialDepth, DefCarretSpeed);
            c.Shaker(shaker, 250);
            c.WaitTime(extraction.Time.Value * 60);
            c.ShakerOff();
            MovePiston(c, 0,DefCarretSpeed);
            c.MoveCarretBySensorsToUp(DefCarretSpeed);
            c.MoveToEvaporator((byte)vial.EvaporatorNumber);
            c.StartGC(1);
            c.MoveCarretByDepth(DefEvaporatorDepth, DefCarretSpeed);
            // Default desorption depth 42 minus 23 gives a piston move of 19; the allowed 35..50
            // range gives 12..27.
            MovePiston(c, desorbtion.EvaporatorDepth.Value - DefEvaporatorDepth, DefPistonSpeed);
            c.WaitTime(desorbtion.Time.Value * 60);
            MovePiston(c, 0, DefPistonSpeed);
            c.MoveCarretBySensorsToUp(DefCarretSpeed);
            c.MoveIncubatorToVial(vial.VialNumber, 1);
            // A clean time of 0 skips the whole needle cleaning block, including the valve and
            // needle heating.
            if (clean.Time.Value != 0)
            {
                c.MoveCassete(NeedleThermostatPos);
                c.MoveCarretByDepth(DefCleanDepth, DefCarretSpeed);
                c.MovePistonToWashUpPosition(DefCarretSpeed);
                c.ValveOn();
                c.SetNeedleTemperature(clean.Temperature.Value);
                c.WaitTime(clean.Time.Value * 60);
                // Needle heating is switched back to 0 before the piston returns and the valve
                // closes.
                c.SetNeedleTemperature(0);
                MovePiston(c, 0,DefPistonSpeed);
                c.MoveCarretBySensorsToUp(DefCarretSpeed);
                c.ValveOff();
            }
            c.MoveCassete(ZeroPos);
            c.Finish();

            var stream = c.Stream;
            stream.Position = 0;
            return stream.ToArray();
        }

        private static void MovePiston(UASCompiler compiler, Double depth, Byte speed)
        {
            // Depths are converted to piston units by dividing by ASStatic.PP3 before being sent.
            compiler.MovePistonEx(depth / ASStatic.PP3, speed);
        }

        /// <summary>
        /// A TimeOn of 0 disables shaking, and then no shaker command is emitted; ShakerOff is
        /// still written by the caller.
        /// </summary>
        private static void Shaker(this UASCompiler compiler, Shaker shaker, Double freq = Double.NaN)
        {
            if(shaker.TimeOn.Value == 0)
                return;
            compiler.Shaker(shaker.TimeOn.Value, shaker.TimeOff.Value, Double.IsNaN(freq) ? shaker.Frequency.Value : freq);
        }

        #endregion
    }
}
