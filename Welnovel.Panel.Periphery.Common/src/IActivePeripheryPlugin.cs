/*
 * Plug-in that checks support and sequence start, and runs methods itself.
 */
namespace Welnovel.Panel.Periphery.Common
{
    public interface IActivePeripheryPlugin : IPeripheryPlugin
    {
        bool CheckSupport(string id);
        bool CanStartSequence(string state);
        void RunMethod();
    }
}
