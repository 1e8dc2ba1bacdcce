/*
 * Option sets for gas-chromatograph settings, each converted through ResourceEnumConverter. The
 * members take implicit values 0, 1, 2 and so on in declaration order, so reordering them changes
 * the numbers they stand for.
 */
using System.ComponentModel;
using Welnovel.Panel.SimplePM3.UI.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum PeripheryType
    {
        Periphery,
        ValveValcoMulPos,
        ValvesValco
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ThermostatType
    {
        /// <summary>
        /// Oven is 0, and the values run in order up to Reserve at 11.
        /// </summary>
        Oven,
        Detector,
        Inlet,
        Valve,
        TransferLine,
        Ncs,
        ExtColumn,
        DualInlet,
        DualNcs,
        Reactor,
        Spme,
        Reserve
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum FanUser
    {
        Fpd,
        Inlet1,
        Inlet2,
        Inlet3,    
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ValveType
    {
        Rotary,
        Membrane,
        Piston,
        /// <summary>
        /// None is 3, the last value, not 0.
        /// </summary>
        None
    }
}
