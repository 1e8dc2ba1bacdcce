/*
 * Lists solvent kinds for the solvent calculator. The members have no explicit values, so each
 * takes its position from 0, and inserting or reordering members renumbers every later one.
 */
using System.ComponentModel;
using Welnovel.Panel.SimplePM3.Helpers;

namespace Welnovel.Panel.SimplePM3.SolventCalculator
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum SolventType
    {
        Acetone,
        Acitonotrile,
        Water,
        Hexane,
        Heptane,
        Dioxane,
        Dichloromethane,
        DiethilEther,
        IsoOctane,
        Isopropanol,
        Methanol,
        Pentane,        
        Propanol,
        CarbonBisulfide,
        Tetrahydrofuran,
        Toluene,
        Cloroform,
        Cyclohexane,
        CarbonTetrachloride,
        Ethanol,
        EthilAcetate
    }
}
