/*
 * Holds two masses and reports whether they form a usable pair.
 */
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Tuner.Pages
{
	internal class TwoMasses : NotifyPropertyChanged
	{
		private double _mass1 = double.NaN;
		private double _mass2 = double.NaN;

		public double Mass1
		{
			get { return _mass1; }
			set { SetProperty(ref _mass1, value, "Mass1", "IsValid"); }
		}

		public double Mass2
		{
			get { return _mass2; }
			set { SetProperty(ref _mass2, value, "Mass2", "IsValid"); }
		}

		public bool IsValid
		{
			// Both masses start as NaN, so the pair is invalid until both are finite and not equal
			// within 1e-15.
			get { return Mass1.IsFinite() && Mass2.IsFinite() && !Mass1.IsEqual(Mass2, 1e-15); }
		}
	}
}
