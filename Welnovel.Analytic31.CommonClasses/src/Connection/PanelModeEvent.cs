/*
 * Handler signature for OnMethodTransfered, receiving the sender and a chromatogram package.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.Connection
{
    public delegate void PanelModeEvent(object sender, ChromatogramPackage package);
}
