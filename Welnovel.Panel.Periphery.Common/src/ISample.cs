/*
 * A sample in a plug-in's list: its details and whether it is busy.
 */
namespace Welnovel.Panel.Periphery.Common
{
    public interface ISample
    {
        ISampleInfo SampleInfo { get; }
        bool IsBusy { get; }
    }
}
