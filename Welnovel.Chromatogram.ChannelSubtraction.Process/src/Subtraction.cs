using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.ChannelSubtraction.Process
{
    /// <summary>
    /// Subtracts the signal of one channel from another. The subtrahend's time scale is matched to
    /// the minuend's by the reper peaks found in both.
    /// </summary>
    public static class Subtraction
    {
        public static Channel GetChannel(IEnumerable<Channel> channels, string name)
        {
            return channels.FirstOrDefault(channel => channel.Name == name);
        }

        /// <summary>
        /// Pairs the found reper peaks of the same name: the minuend top time to the subtrahend top time.
        /// </summary>
        public static IEnumerable<KeyValuePair<double, double>> GetReperPoints(Channel minuend, Channel subtrahend)
        {
            return from peak1 in minuend.Peaks
                   where peak1.Identification == PeakIdentification.Reper && peak1.IsPermanent && peak1.Points != null
                   join peak2 in subtrahend.Peaks.Where(p => p.Identification == PeakIdentification.Reper && p.IsPermanent && p.Points != null)
                       on peak1.Name equals peak2.Name
                   orderby peak1.Points.Top.Time
                   select new KeyValuePair<double, double>(peak1.Points.Top.Time, peak2.Points.Top.Time);
        }

        /// <summary>
        /// Builds the difference channel: a copy of the minuend without peaks and markers, with the
        /// subtrahend's sample at the matching time subtracted from each sample. Samples outside the
        /// subtrahend's range stay as they were.
        /// </summary>
        public static Channel Subtract(Channel minuend, Channel subtrahend, string differenceName)
        {
            var timeScale = new LinearChange(GetReperPoints(minuend, subtrahend));

            var difference = minuend.DeepClone();
            difference.Name = differenceName;
            difference.IsPermanent = false;
            difference.Peaks.Clear();
            difference.Markers.Clear();

            var data = difference.Samples.Data;
            var subtrahendData = subtrahend.Samples.Data;
            var indexToTime = minuend.Samples.IndexToTimeDelegate();
            for (var i = 0; i < data.Count; i++)
            {
                var index = subtrahend.Samples.TimeToIndex(timeScale.Time2Value(indexToTime(i)));
                if (index >= 0 && index < subtrahendData.Count)
                    data[i] -= subtrahendData[index];
            }

            return difference;
        }
    }
}
