/*
 * Holds three brushes for an icon's normal, mouse-over and pressed states; IconGroup turns them
 * into shapes.
 */
using System.Windows.Media;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    public class BrushGroup
    {
        public Brush Icon { get; set; }

        public Brush IconMouseOver { get; set; }

        public Brush IconMouseDown { get; set; }
    }
}
