/*
 * A Border subclass with an empty constructor and no added behavior.
 */
using System.Windows.Controls;

namespace Welnovel.A4MSD.UI.UserControls.SubControls
{
    public class MSDBorder : Border
    {
        public MSDBorder()
        {
        }
    }
}
