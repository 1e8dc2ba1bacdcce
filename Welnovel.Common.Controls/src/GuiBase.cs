/*
 * Keeps one Gui object, created on first use of GuiClasses, that holds Mult, a double dependency
 * property defaulting to 1. Being a DependencyObject, it belongs to the thread that first touches
 * GuiClasses.
 */
using System.Windows;

namespace Welnovel.Controls.Common
{
    public static class GuiClasses
    {
        static GuiClasses()
        {
            Gui = new Gui();
        }

        public static Gui Gui
        {
            get;
            private set;
        }
    }

    public class Gui : DependencyObject
    {
        public static readonly DependencyProperty MultProperty =
        DependencyProperty.Register("Mult", typeof (double), typeof (Gui), new PropertyMetadata(1d));

        public double Mult
        {
            get { return (double) GetValue(MultProperty); }
            set { SetValue(MultProperty, value); }
        }
    }
}
