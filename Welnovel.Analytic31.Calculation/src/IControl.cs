/*
 * Minimal control contract with one Refresh call, which IExtensionSettingsEditor and its
 * descendants inherit.
 */
namespace Welnovel.Analytic31.Calculation
{
    public interface IControl
    {
        void Refresh();
    }
}
