/*
 * Byte-sized ion source choices. Usual is 0, Sooic is 1 and Repeller is 2.
 */
namespace Welnovel.Msd.Communication
{
    using System.ComponentModel;
    using Helpers;

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum FlashIonSource : byte
    {
        Usual = 0,
        Sooic,
        Repeller,
    }
}
