/*
 * Keeps one InjectionPort device on the instrument for each capillary column. The constructor
 * subscribes to every column's ColumnTypeChanged and adds ports for columns that are already
 * capillary. The handler adds or removes a port when a column switches between capillary and
 * packed, and Dispose unsubscribes and removes all ports. Ports sit in an array indexed by the
 * column's Number minus one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.PM2.Model;

namespace Welnovel.Panel.PM2.Helpers
{
    internal class InjectionPortsProcessor : IDisposable
    {
        private readonly Instrument _instrument;
        private readonly ICollection<Column> _columns;
        private readonly Gas[] _gases;
        /// <summary>
        /// One slot per column, so column numbers must run from 1 to the column count.
        /// </summary>
        private readonly InjectionPort[] _ports;

        public InjectionPortsProcessor(Instrument instrument, ICollection<Column> columns, IEnumerable<Gas> gases)
        {
            _instrument = instrument;
            _columns = columns;
            _gases = gases.ToArray();
            _ports = new InjectionPort[columns.Count];

            foreach (var column in _columns)
            {
                column.ColumnTypeChanged += ColumnTypeChanged;

                if (column.Type == (byte)ColumnType.Capillary)
                    AddPort(column);
            }
        }

        private void ColumnTypeChanged(Column column)
        {
            switch ((ColumnType) column.Type)
            {
                case ColumnType.Packed:
                    if (_ports[column.Number -1] != null)
                        DeletePort(column);
                    break;

                case ColumnType.Capillary:
                    if (_ports[column.Number - 1] == null)
                        AddPort(column);
                    break;

                default:
                    // Any type other than packed or capillary throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void AddPort(Column column)
        {
            // Column n takes gases[2n - 2] and gases[2n - 1], and the second must be a SubGas or
            // the cast throws. For example, column 2 uses gases[2] and gases[3].
            _ports[column.Number - 1] = _instrument.AddDevice<InjectionPort>(() => new InjectionPort(_instrument, _instrument.Settings, column.Number, _gases[column.Number * 2 - 2], (SubGas)_gases[column.Number * 2 - 1]));
        }

        private void DeletePort(Column column)
        {
            // Does nothing for a column that has no port. Otherwise it removes the port from the
            // instrument, disposes it and empties the slot so a port can be added again later.
            var port = _ports[column.Number - 1];
            if (port == null)
                return;

            _instrument.RemoveDevice(port);
            port.Dispose();
            _ports[column.Number - 1] = null;
        }        

        public void Dispose()
        {
            foreach (var column in _columns)
            {
                column.ColumnTypeChanged -= ColumnTypeChanged;
                DeletePort(column);
            }
        }
    }
}
