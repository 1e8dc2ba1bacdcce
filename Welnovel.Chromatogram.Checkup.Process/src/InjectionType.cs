/*
 * Injection kinds, with type conversion handed to ResourceEnumConverter through the TypeConverter
 * attribute.
 */
namespace Welnovel.Chromatogram.Checkup.Process
{
	using System.ComponentModel;

    [TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum InjectionType
    {
        Manual,
        AS2M,
        AS2M3D,
        WelnovelFL1092
    }
}
