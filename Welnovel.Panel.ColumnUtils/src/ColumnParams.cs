/*
 * Binds the five instrument parameters that describe one chromatograph column and reports which of
 * them are absent. The constructor looks them up once. ColumnConfigurator reads or writes their
 * Assigned values only after checking that BadParams is empty.
 */
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.ColumnUtils
{
    internal class ColumnParams
    {
        internal const string NameParam = "Name";
        internal const string THRMaxTempParam = "THRMaxTemp";
        internal const string ColumnTypeParam = "ColumnType";
        internal const string ColumnLengthParam = "ColumnLength";
        internal const string ColumnDiameterParam = "ColumnDiametr";

        internal const string OvenDeviceId = "O";
        internal const string ColumnDeviceId = "J";

        public ColumnParams(IInstrument instrument, int number)
        {
            _instrument = instrument;

            // The temperature always comes from oven unit 1, whatever the column number, so all
            // columns share it; the other four parameters come from column device J with the given
            // number.
            THRMaxTemp = instrument.Params[OvenDeviceId, 1, THRMaxTempParam];
            Name = instrument.Params[ColumnDeviceId, number, NameParam];
            ColumnType = instrument.Params[ColumnDeviceId, number, ColumnTypeParam];
            ColumnLength = instrument.Params[ColumnDeviceId, number, ColumnLengthParam];
            ColumnDiameter = instrument.Params[ColumnDeviceId, number, ColumnDiameterParam];
        }


        public Param Name { get; private set; }
        public Param THRMaxTemp { get; private set; }
        public Param ColumnType { get; private set; }
        public Param ColumnLength { get; private set; }
        public Param ColumnDiameter { get; private set; }

        /// <summary>
        /// Uses reflection to list the public properties that are null, joined with "; ", for
        /// example "Name; ColumnLength"; an empty string means all were found. It skips itself so
        /// its getter does not call itself.
        /// </summary>
        [Browsable(false)]
        public string BadParams =>
            string.Join("; ",
                GetType().GetProperties().Where(p => p.Name != "BadParams" && p.CanRead && p.GetValue(this, null) == null)
                    .Select(p => p.Name));

        #region private fields

        private readonly IInstrument _instrument;

        #endregion
    }
}
