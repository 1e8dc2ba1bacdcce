/*
 * Holds one speed option; Mode lists 25, 50, 75 and 100.
 */
namespace LiquidAutosampler
{
    public class ModeSpeed
    {
        public ModeSpeed(string value)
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
