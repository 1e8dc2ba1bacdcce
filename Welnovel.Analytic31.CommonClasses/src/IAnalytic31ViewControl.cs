namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Marks a control that the Analytic 3.1 view registers and shows in its panels.
    /// </summary>
    public interface IAnalytic31ViewControl
    {
    }
}
