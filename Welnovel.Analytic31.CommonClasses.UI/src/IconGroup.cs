/*
 * Turns a BrushGroup into three Rectangle shapes, one per icon state, each filled with the
 * matching brush. A state whose brush is null gets a null rectangle instead.
 */
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    public class IconGroup
    {
        public IconGroup(BrushGroup brushGroup)
        {
            Icon = CreateRectangle(brushGroup.Icon);
            IconMouseOver = CreateRectangle(brushGroup.IconMouseOver);
            IconMouseDown = CreateRectangle(brushGroup.IconMouseDown);
        }

        public Rectangle Icon { get; set; }

        public Rectangle IconMouseOver { get; set; }

        public Rectangle IconMouseDown { get; set; }

        private Rectangle CreateRectangle(Brush brush)
        {
            // A null brush yields a null rectangle, so the matching IconGroup property stays null
            // and callers must check it before use.
            if (brush != null)
            {
                return new Rectangle {Fill = brush};
            }

            return null;
        }
    }
}
