/*
 * Gives an extension a read-only System.Drawing.Icon, exposed through the IconForDesctop property.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    public interface IExtendedExtension
    {
        System.Drawing.Icon IconForDesctop { get; }
    }
}
