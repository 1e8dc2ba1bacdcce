/*
 * Exposes one cell of a DataRow as a named leaf of the gas report tree. The name comes from the
 * column, and the value is read from the row each time it is asked for.
 */
using System;
using System.Data;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas
{
    public class GasColumn : GasItem
    {
        private readonly DataColumn _column;
        private readonly DataRow _row;

        public GasColumn(string path, DataColumn column, DataRow row) : base(path)
        {
            _column = column;
            _row = row;
        }

        public override string Name
        {
            get { return _column.ColumnName; }
        }

        public object Value
        {
            get
            {
                // Any exception from the row lookup yields null. An empty cell is returned as
                // DBNull, not null.
                try
                {
                    return _row[_column];
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
