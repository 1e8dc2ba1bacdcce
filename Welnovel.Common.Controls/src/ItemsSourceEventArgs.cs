/*
 * Carries the item list for EnumComboBox.ItemsSourceLoaded; the control uses whatever ItemsSource
 * holds after the handlers return.
 */
using System;
using System.Collections;

namespace Welnovel.Controls.Common
{
    public class ItemsSourceEventArgs : EventArgs
    {
        public IEnumerable ItemsSource { get; set; }

        public ItemsSourceEventArgs(IEnumerable itemsSource)
        {
            ItemsSource = itemsSource;
        }
    }
}
