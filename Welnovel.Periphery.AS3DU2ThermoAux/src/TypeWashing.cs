/*
 * Washing choices: none, or washing from vials.
 */
namespace Welnovel.Periphery.AS3DU2ThermoAux
{
    public enum TypeWashing
    {
        None,
        FromVials
    }
}
