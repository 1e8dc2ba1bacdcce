/*
 * Table selector plus an adapter exposing a settable Value and Refresh.
 */
namespace Welnovel.Chromatogram.Model.Helpers
{
    public enum NumberAdapterTable
    {
        Components,
        Results
    }

    public interface INumberAdapter
    {
        double Value { get; set; }
        void Refresh();
    }
}
