/*
 * One retention-index record with compound, column, carrier gas, temperature program and source
 * details, every field kept as a string.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public class RIRec
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Formula { get; set; }
        /// <summary>
        /// The index value is a string too, so any numeric use needs parsing by the caller.
        /// </summary>
        public string Value { get; set; }
        public string ColumnType { get; set; }
        public string ColumnClass { get; set; }
        public string ActivePhase { get; set; }
        public string ColumnLength { get; set; }
        public string CarrierGas { get; set; }
        public string Substrate { get; set; }
        public string ColumnDiameter { get; set; }
        public string PhaseThickness { get; set; }
        public string DataType { get; set; }
        public string ProgramType { get; set; }
        /// <summary>
        /// Temperatures, heat rate and hold times are also plain strings, with no unit or format
        /// enforced here.
        /// </summary>
        public string StartTemp { get; set; }
        public string EndTemp { get; set; }
        public string HeatRate { get; set; }
        public string InitialHold { get; set; }
        public string FinalHold { get; set; }
        public string Description { get; set; }
        public string Source { get; set; }
    }
}
