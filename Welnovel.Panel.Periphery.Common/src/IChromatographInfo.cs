/*
 * Inlet and start-channel counts that a chromatograph passes to plug-ins through Inform.
 */
namespace Welnovel.Panel.Periphery.Common
{
    public interface IChromatographInfo
    {
        int InletsCount { get; }
        int StartChannelsCount { get; }
    }
}
