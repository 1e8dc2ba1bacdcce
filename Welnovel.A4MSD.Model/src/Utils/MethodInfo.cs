/*
 * Holds the lowest and highest mass of a method, as computed by GetMethodInfo.
 */
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;


namespace Welnovel.A4MSD.Model.Utils {
	public class MethodInfo {
		public MethodInfo( double startMass, double endMass ) {
			StartMass = startMass;
			EndMass = endMass;
		}

		public double StartMass { get; set; }
		public double EndMass { get; set; }
	}
}
