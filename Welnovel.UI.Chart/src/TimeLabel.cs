/*
 * A plain data holder that pairs a time with display text and a weight.
 */
namespace Welnovel.UI.Chart
{
    public class TimeLabel
    {
        public double Time { get; set; }
        public string Text { get; set; }
        public double Weight { get; set; }
    }
}
