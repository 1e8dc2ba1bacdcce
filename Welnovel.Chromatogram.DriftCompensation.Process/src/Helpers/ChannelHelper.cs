/*
 * Marks a channel as changed by drift compensation by appending a fixed marker string to
 * ChangedBy, and tests for that marker.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.DriftCompensation.Process.Helpers
{
    /// <summary>
    /// 通道扩展
    /// </summary>
    internal static class ChannelHelper
    {
        static public bool IsChanged(this Channel channel)
        {
            return  channel.ChangedBy != null && channel.ChangedBy.Contains("Rennodex.Chromatogram.DriftCompensation.Process");
        }

        static public void SetChanged(this Channel channel)
        {
            if (channel.IsChanged())
            {
                return;
            }
            // The marker is appended with no separator, and the early return above adds it at most
            // once.
            channel.ChangedBy += "Rennodex.Chromatogram.DriftCompensation.Process";
        }
    }
}
