/*
 * Pairs a read-only Channel with a settable WPF color and name.
 */
using System.Windows.Media;
using Welnovel.Chromatogram.Model;

namespace Welnovel.UI.Chart
{
    public interface IChannelWrapper
    {
        Channel Channel { get; }
        Color Color { get; set; }
        string Name { get; set; }
    }
}
