/*
 * Holds counts of channels and peaks; IsEmpty is true only when both counts are zero.
 */
namespace Welnovel.Analytic3
{
    public class CleanChannelResult
    {
        public int CountChannels { get; set; }

        public int CountPeaks { get; set; }

        public bool IsEmpty
        {
            get
            {

                return CountChannels == 0 && CountPeaks == 0;

            }
        }
    }
}
