using System;
using System.Linq;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Parameter grid whose rows are shown only when every Filter handler accepts them.
    /// </summary>
    public class SortableDataGrid : DataGrid
    {
        private Predicate<object> _filter;

        public event Predicate<object> Filter
        {
            add { _filter += value; Refresh(); }
            remove { _filter -= value; Refresh(); }
        }

        public void Refresh()
        {
            var filter = _filter;
            Items.Filter = filter == null ? null : new Predicate<object>(item => filter.GetInvocationList().Cast<Predicate<object>>().All(p => p(item)));
        }
    }
}
