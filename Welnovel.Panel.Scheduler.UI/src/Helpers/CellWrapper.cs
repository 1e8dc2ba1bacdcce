/*
 * Reads and writes a DataGrid cell's bound value by applying a binding to a detached
 * FrameworkElement, whose Tag holds the value. The element copies the cell's DataContext once in
 * the constructor, so Value follows the row item the cell had at that moment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
namespace Welnovel.Panel.Scheduler.UI.Helpers {
    class CellWrapper {
        readonly DataGridCell _cell;
        readonly BindingBase _binding;
        readonly FrameworkElement _proxy;

        public CellWrapper(DataGridCell cell, BindingBase binding) {
            _cell = cell;
            _binding = binding;

            _proxy = new FrameworkElement {
                DataContext = cell.DataContext
            };
            // A Binding that is not TwoWay is swapped for a new TwoWay binding with
            // PropertyChanged updates, so assigning Value writes straight back to the source. Only
            // Path is copied into the new binding.
            if (binding is Binding && ((Binding)binding).Mode != BindingMode.TwoWay) {
                binding = new Binding {
                    Path = ((Binding)binding).Path,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
            }
            // If SetBinding throws, the exception is dropped and Tag stays unbound.
            try {
                _proxy.SetBinding(FrameworkElement.TagProperty, binding);
            } catch {}
        }

        public object DataContext {
            get { return _cell.DataContext; }
        }

        public object Value {
            get { return _proxy.Tag; }
            set { _proxy.SetValue(FrameworkElement.TagProperty, value); }
        }
    }
}
