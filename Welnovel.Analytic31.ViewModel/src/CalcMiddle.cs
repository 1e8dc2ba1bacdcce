/*
 * Gives save and recalculation steps their own chromatogram package. The base constructor builds a
 * new package from the given one, and the two subclasses expose it under their own names; the
 * recalculation one adds two flags.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.ViewModel
{
	abstract class CalcMiddleBase
	{
        protected CalcMiddleBase(ChromatogramPackage package)
		{
			// Only the main chromatogram reference and the entries listed in package.Chromatograms
			// at this moment are taken over.
			var targetPackage = new ChromatogramPackage { Chromatogram = package.Chromatogram };
			foreach (var chromatogram in package.Chromatograms)
			{
				targetPackage.AddToCollection(chromatogram, true);
			}
			Package = targetPackage;
		}
		protected ChromatogramPackage Package { get; private set; }
	}

	class SaveCalcMiddle : CalcMiddleBase
	{
		public SaveCalcMiddle(ChromatogramPackage package) : base(package)
		{}

		public ChromatogramPackage SavePackage
		{
			get { return Package; }
		}
	}

	class CalcMiddleRecalc : CalcMiddleBase
	{
		public CalcMiddleRecalc(ChromatogramPackage package): base(package)
		{}

		public ChromatogramPackage RecalcPackage
		{
			get { return Package; }
		}

		public bool FillFormula { get; set; }

		public bool IsReport { get; set; }
	}
}
