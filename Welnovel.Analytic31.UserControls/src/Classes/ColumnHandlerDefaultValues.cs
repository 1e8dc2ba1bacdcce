/*
 * Holds the default display settings for a data grid column: visibility, result type, number
 * formatting (E notation, decimal places, rounding way) and whether errors are shown.
 */
using Welnovel.DataGridHelper;

namespace Welnovel.Analytic31.UserControls.Classes
{
    internal class ColumnHandlerDefaultValues
    {
        #region Свойства

        public bool IsVisible { get; set; }
        public DataGridResultType ResultType { get; set; }
        public bool UseENotation { get; set; }
        public int DecimalPlaces { get; set; }
        public Welnovel.Controls.Common.RoundWayType RoundWay { get; set; }
        public bool ShowError { get; set; }

        #endregion
    }
}
