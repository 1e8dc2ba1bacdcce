/*
 * Selector view whose Value is an index into the list from ModeFilesHelper, built from the bound
 * Param. Choosing an entry closes the popup that the XAML keeps in the list box's Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    /// <summary>
    /// Interaction logic for ModeSelectorControl.xaml
    /// </summary>
    public partial class ModeSelectorControl : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(ModeSelectorControl), new PropertyMetadata(default(int)));

        public ModeSelectorControl()
        {
            InitializeComponent();
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public IEnumerable<string> Items
        {
            // Built anew from the current DataContext on every read rather than cached, so stored
            // files added later appear the next time the list is bound.
            get { return ModeFilesHelper.GetFiles(DataContext as Param); }
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox == null)
                return;
            var popup = listBox.Tag as System.Windows.Controls.Primitives.Popup;
            // Does nothing unless the list box's Tag holds the popup.
            if (popup == null)
                return;
            popup.IsOpen = false;
        }
    }
}
