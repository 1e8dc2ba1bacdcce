/*
 * Extension methods that translate the Gases and Temperatures enums into byte address codes, and
 * map each temperature channel to its Thermostats value. The two GetAddress overloads are pure
 * lookups that fall back to 0 for any enum value not listed. GetThermostat throws instead, so
 * callers must pass only one of its five listed channels.
 */
using System;

namespace Welnovel.Panel.PM2.Helpers
{
    public static class AddressHelper
    {
        /// <summary>
        /// Returns a fixed code per gas channel. Any value outside the eight cases, including an
        /// undefined integer cast to Gases, yields 0.
        /// </summary>
        public static Byte GetAddress(this Gases gases)
        {
            switch (gases)
            {
                case Gases.Air:
                    return 21;
                case Gases.Hydrogen:
                    return 20;
                case Gases.Gas3:
                    return 19;
                case Gases.Gas2:
                    return 18;
                case Gases.Gas1:
                    return 17;
                case Gases.Gas0:
                    return 16;
                case Gases.CommonChannel:
                    return 31;
                case Gases.AdditionalData:
                    return 30;
                default:
                    return 0;
            }
        }



        /// <summary>
        /// Same lookup for temperature channels. CommonChannel and AdditionalData have codes of
        /// their own, and every other unlisted value gets 0.
        /// </summary>
        public static Byte GetAddress(this Temperatures thermostats)
        {
            switch (thermostats)
            {
                case Temperatures.Td2:
                    return 36;
                case Temperatures.Ti2:
                    return 35;
                case Temperatures.Td1:
                    return 34;
                case Temperatures.Ti1:
                    return 33;
                case Temperatures.To:
                    return 32;
                case Temperatures.CommonChannel:
                    return 46;
                case Temperatures.AdditionalData:
                    return 47;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// CommonChannel, AdditionalData and any unlisted value have no thermostat and end in a
        /// plain Exception.
        /// </summary>
        public static Thermostats GetThermostat(this Temperatures temps)
        {
            switch (temps)
            {
                case Temperatures.Td2:
                    return Thermostats.DetectorThermostat2;
                case Temperatures.Ti2:
                    return Thermostats.InletThermostat2;
                case Temperatures.Td1:
                    return Thermostats.DetectorThermostat1;
                case Temperatures.Ti1:
                    return Thermostats.InletThermostat1;
                case Temperatures.To:
                    return Thermostats.Oven;
                default:
                    throw new Exception();
            }
        }
    }
}
