/*
 * Defines a holder class with one settable Brush and a list type that holds items of any type.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Controls
{

    public class BrushContainer
    {
        public Brush Brush { get; set; }
    }

    public class BrushCollection : List<object>
    {


    }
}
