/*
 * Holds one reagent vial letter; Mode fills its reagent list with A through D.
 */
namespace LiquidAutosampler
{
    public class ReagentVialIndexes
    {
        public ReagentVialIndexes(string value)
        {
            Value = value;
        }

        public string Value
        {
            get;
            set;
        }
    }
}
