/*
 * Lists the solvents the calculator offers; Solvents holds a row of constants for each member.
 */
namespace Welnovel.Panel.SimplePM3.SolventCalculator
{
    /// <summary>
    /// Declaration order sets the numeric values, making Acetone 0 and therefore the default.
    /// Reordering changes both the default and any value held as a number.
    /// </summary>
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
