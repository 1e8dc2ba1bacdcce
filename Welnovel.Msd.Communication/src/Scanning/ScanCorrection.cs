/*
 * Derives the sample count, lowered start mass and duration for acquiring one method scan in a
 * given mode.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using System.Diagnostics;

namespace Welnovel.Msd.Communication.Scanning
{
    struct ScanCorrection
    {
        public readonly int Count;
        public readonly double MinMass;
        public readonly double Duration;

        public ScanCorrection(MethodScan scan, IMethodMode mode)
        {
            var rate = scan.Rate;
            // The start is lowered by rate times 2 ms in fast SIM or 3 ms otherwise, never below
            // mass 1: rate 1000 and MinMass 2.5 give 3, capped to 1.5.
            var d = rate*(mode.IsFastSim ? 2e-3 : 3e-3);
            if (d > scan.MinMass - 1.0)
                d = scan.MinMass - 1.0;
            if (mode.IsElectrometer)
            {
                Debug.Assert(rate*scan.Duration == 1);
                // Electrometer scans count 5.12 µs samples over the scan duration.
                Count = (int)Math.Round(scan.Duration/5.12e-6);
                MinMass = scan.MinMass - d;
            }
            else
            {
                var samplesPerMass = scan.GetSamplesPerMass(mode);
                Count = (int)Math.Round((scan.MaxMass - scan.MinMass)*samplesPerMass);
                // Rounding puts MinMass on the sample grid of samplesPerMass steps per mass.
                MinMass = Math.Round((scan.MinMass - d)*samplesPerMass)/samplesPerMass;
            }
            // Duration spans the lowered start up to MaxMass at the scan rate.
            Duration = (scan.MaxMass - MinMass)/rate;
        }
    }
}
