/*
 * Contract for a provider settings plugin: an identifier plus a factory for its control.
 */
using System.Windows;

namespace Welnovel.Analytic.ModBus.UI.UserControls.Providers
{
    public interface IProviderUiPlugin
    {
        string id
        {
            get;
        }
        FrameworkElement GetControl();
    }
}
