/*
 * Computes solvent-stripping figures for a SolventCalculatorSettings and pushes them into
 * instrument parameters. Calc reads the chosen solvent's constants and the settings' inputs, then
 * writes three outputs back into the same settings object. The settings' input setters call Calc
 * on every change. CalcParams copies the inlet temperature, inlet pressure, gas flow and computed
 * stripping time into the THRIsoTherm, GCAIsoPress and GCBIsoBar parameters of the device that
 * owns the given Param.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3.SolventCalculator
{
    public static class Calculation
    {
        /// <summary>
        /// R is the molar gas constant in J/(mol·K), and K is the offset from Celsius to kelvin. So
        /// K + InletTemperature is an absolute temperature.
        /// </summary>
        private const double R = 8.3144598;
        private const double K = 273.15;

        public static void Calc(SolventCalculatorSettings settings)
        {
            Solvent solvent = Solvents.GetSolvent(settings.SolventType);

            // Vapour pressure in Antoine form: 10 raised to A − B/(C + InletTemperature), then
            // multiplied by 133.324, the number of pascals per mmHg.
            double pressure = 133.324*(Math.Pow(10, (solvent.A - solvent.B/(solvent.C + settings.InletTemperature))));

            // Computes MolarMass × pressure / (R × Density × absolute temperature), multiplies it
            // by AtmospherePressure / (101.325 + InletPressure), and scales the result by GasFlow.
            // A GasFlow of 0 makes the speed 0.
            settings.SolventStrippingSpeed = solvent.MolarMass*pressure/(R*solvent.Density*(K + settings.InletTemperature))*
                                             (settings.AtmospherePressure/(101.325 + settings.InletPressure))*
                                             settings.GasFlow;
            // Injection speed is fixed at half the stripping speed.
            settings.SampleInjectionSpeed = settings.SolventStrippingSpeed/2;
            // Divides by the injection speed. With GasFlow 0 this gives Infinity for a positive
            // SampleVolume and NaN for a SampleVolume of 0, following double arithmetic.
            settings.SolventStrippingTime = settings.SampleVolume/settings.SampleInjectionSpeed;
        }

        /// <summary>
        /// Looks up three parameters by name on the same device id and number as param, through
        /// param.Owner, and skips any lookup that returns null. Each parameter found gets a new
        /// Assigned list that mixes settings values with fixed numbers by position, so the order of
        /// entries matters.
        /// </summary>
        public static void CalcParams(Param param, SolventCalculatorSettings settings)
        {
            var THRIsoTherm = param.Owner.Params[param.Id.DeviceId, param.Id.DeviceNumber, "THRIsoTherm"];
            var GCAIsoPress = param.Owner.Params[param.Id.DeviceId, param.Id.DeviceNumber, "GCAIsoPress"];
            var GCBIsoBar = param.Owner.Params[param.Id.DeviceId, param.Id.DeviceNumber, "GCBIsoBar"];

            if (THRIsoTherm != null)
            {
                THRIsoTherm.Assigned = new List<double>
                                           {
                                               settings.InletTemperature,
                                               settings.SolventStrippingTime,
                                               500,
                                               250
                                           };
            }

            if (GCAIsoPress != null)
            {
                GCAIsoPress.Assigned = new List<double>
                                           {
                                               settings.InletPressure
                                           };
            }

            if (GCBIsoBar != null)
            {
                GCBIsoBar.Assigned = new List<double>
                                         {
                                             settings.GasFlow,
                                             settings.SolventStrippingTime,
                                             0,
                                             0,
                                             1.5,
                                             0,
                                             30,
                                             5,
                                             0,
                                             10,
                                             0,
                                         };
            }
        }

    }
}
