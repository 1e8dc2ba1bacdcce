/*
 * Code-behind for a grid that shows the ModBus parameters of a RegistersSet, with addresses shown
 * in decimal or hex, drag and drop, and copy and paste. Whenever the address combo box loads or
 * changes its selection, the Address column's binding is rebuilt with a new
 * AddressFormatConverter. Copy keeps the selected parameters in a private buffer. Paste makes
 * independent copies of them through a serialize and deserialize round trip and adds the copies to
 * the bound RegistersSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Controls.Common;
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.ModBus.Slave.UI.Helpers;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    /// <summary>
    /// Interaction logic for AddressTable.xaml
    /// </summary>
    public partial class AddressTable
    {
        #region DependencyProperties

        public static readonly DependencyProperty RegistersSetProperty =
            DependencyProperty.Register("RegistersSet", typeof(RegistersSet), typeof(AddressTable), new PropertyMetadata(null));

        /// <summary>
        /// Two-way by default so a bound source follows the user's choice; the change callback is
        /// empty, and the column is refreshed by the combo box's selection handler instead.
        /// </summary>
        public static readonly DependencyProperty AddressTypeProperty = DependencyProperty.Register("AddressType", typeof(AddressType), typeof(AddressTable), new FrameworkPropertyMetadata(AddressType.Decimal,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, AddressTypeChanged));

        #endregion DependencyProperties

        #region Properties

        public RegistersSet RegistersSet
        {
            get { return (RegistersSet)GetValue(RegistersSetProperty); }
            set { SetValue(RegistersSetProperty, value); }
        }

        private static void AddressTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public AddressType AddressType
        {
            get { return (AddressType)GetValue(AddressTypeProperty); }
            set { SetValue(AddressTypeProperty, value); }
        }

        /// <summary>
        /// Reads and sets the grid's selected item; an item that isn't a ModBusParam reads as null.
        /// </summary>
        public ModBusParam SelectedParam
        {
            get { return GrdParams.SelectedItem as ModBusParam; }
            internal set { GrdParams.SelectedItem = value; }
        }

        #endregion Properties

        #region Construstors

        public AddressTable()
        {
           
            InitializeComponent();
        }

        #endregion Construstors

        #region Interfaces implementations

        private void AllowDrag(object sender, DragDropListEventArgs e)
        {
            e.CanDo = true;
        }

        /// <summary>
        /// Any item may start a drag, but only a ModBusParam may be dropped.
        /// </summary>
        private void AllowDrop(object sender, DragDropListEventArgs e)
        {
            e.CanDo = e.DragItem is ModBusParam;
        }

        #endregion Interfaces implementations

        #region Methods

        private void AddressComboLoaded(object sender, RoutedEventArgs e)
        {
            var cb = sender as EnumComboBox;
            if (cb == null)
                return;

            // Makes the combo box's bindings resolve against this control instead of the inherited
            // data context.
            cb.DataContext = this;
            ClmnAddress.Binding = new Binding("Address") { Converter = new AddressFormatConverter(() => AddressType) };
        }

        /// <summary>
        /// Holds the copied parameters themselves, not copies, until the next copy clears it.
        /// </summary>
        private readonly List<ModBusParam> _buffer = new List<ModBusParam>();

        #endregion Methods

        #region Events

        #region Events

        private void AddressTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new Binding makes the column rebind its cells, so existing rows are re-formatted;
            // the Address values do not change, so the converter would not run again on its own.
            ClmnAddress.Binding = new Binding("Address") { Converter = new AddressFormatConverter(() => AddressType) };
        }

        #endregion Events

        #region Commands

        private void CommandCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            // If the sender isn't a DataGrid, CanExecute keeps its default of false.
            if (dataGrid == null)
                return;

            e.CanExecute = dataGrid.SelectedItems.Count > 0;
        }

        private void CommandCopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
                return;


            _buffer.Clear();
            _buffer.AddRange(dataGrid.SelectedItems.OfType<ModBusParam>());
        }

        private void CommandPasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
                return;

            // Paste is offered whenever something has been copied, even if RegistersSet is null;
            // execution then does nothing.
            e.CanExecute = _buffer.Count > 0;
        }

        private void CommandPasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var regSet = RegistersSet;
            if (regSet == null)
                return;

            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
                return;

            // The buffered parameters go into a temporary client's holding registers only to be
            // serialized and read back as new objects. Pasted rows therefore share no state with
            // the originals, and the same buffer can be pasted more than once.
            using (var clt = new SlaveClient())
            {
                foreach (var p in _buffer)
                    clt.Cache.HoldingRegisters.Add(p);

                using (var cln = SlaveClientSerializer.Deserialize(SlaveClientSerializer.Serialize(clt)))
                {
                    foreach (var p in cln.Cache.HoldingRegisters)
                        regSet.AddNew(p);
                }
            }
        }

        #endregion Commands

        #endregion Events
    }
}
