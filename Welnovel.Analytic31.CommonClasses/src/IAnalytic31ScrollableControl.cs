namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Marks a settings control that the settings window hosts inside a scroll viewer.
    /// </summary>
    public interface IAnalytic31ScrollableControl
    {
    }
}
