/*
 * Pairs a peak with its channel and the string ids given to each.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class PeakChannel
    {
        public Peak Peak { get; set; }
        public Channel Channel { get; set; }
        public string PeakId { get; set; }
        public string ChannelId { get; set; }
    }
}
