/*
 * Renders report content into a Bitmap of the requested width and height.
 */
using System.Drawing;

namespace Welnovel.Chromatogram.Model
{
    public interface IReportRender
    {
        Bitmap Render(int width, int height);
    }
}
