namespace Welnovel.ReportHelper
{
    /// <summary>
    /// What a report chart shows: the plot as on screen, one channel or all channels (All3D shifted as in
    /// 3D), channels bound together, or the peaks of ChartSettings.Peak.
    /// </summary>
    public enum ChartRenderMode
    {
        Plot,
        Peaks,
        Peak,
        One,
        Channel,
        All,
        All3D,
        BindChannels
    }
}
