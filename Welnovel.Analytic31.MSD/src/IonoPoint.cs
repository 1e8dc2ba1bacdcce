/*
 * Plain holders of an accumulated value for one integer mass, or for an identified mass range
 * between MinMass and MaxMass.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.MSD
{
	class IonoPoint
	{
		#region Public Fields

		public int Mass;
		public double Value;

		#endregion

		#region Constructor

		/// <summary>
		/// The constructor argument is stored as Mass.
		/// </summary>
		public IonoPoint(int id)
		{
			Mass = id;
		}

		#endregion
	}
	class RangeIonoPoint
	{
		#region Public Fields

		public int Id;
		public double MinMass;
		public double MaxMass;
		public double Value;
		#endregion

		#region Constructor

		public RangeIonoPoint(int id, double minMass, double maxMass)
		{
			Id = id;
			MinMass = minMass;
			MaxMass = maxMass;
		}

		#endregion
	}
}
