/*
 * Holds the chemical ionization settings: reagent gas, inlet number and flow. MethodFrameComposer
 * turns inlet 1 or 2 into a frame flag and the flow into a voltage through GasFlow2Voltage.
 */
using System.Text;

namespace Welnovel.Msd.Communication.Scanning
{
    public class ChemicalIonization
    {
        public GasReagent GasReagent { get; set; }
        public int GasReagentInlet { get; set; }
        public double GasReagentFlow { get; set; }

        /// <summary>
        /// Every line is prefixed with the class name, because Method.ToString appends this block
        /// directly among its own top-level lines.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("ChemicalIonization.").Append("GasReagent      = ").Append(GasReagent).AppendLine();
            sb.Append("ChemicalIonization.").Append("GasReagentInlet = ").Append(GasReagentInlet).AppendLine();
            sb.Append("ChemicalIonization.").Append("GasReagentFlow  = ").Append(GasReagentFlow).AppendLine();
            return sb.ToString();
        }
    }
}
