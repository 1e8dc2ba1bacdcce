/*
 * Names two address notations, Decimal and Hex.
 */
namespace Welnovel.ModBus.Slave
{
    public enum AddressType
    {
        Decimal,
        Hex
    }
}
