/*
 * Holds descriptive data for one chromatogram. The provider string passed to the constructor
 * becomes the Id, which cannot change afterwards; every other field can be set freely by callers.
 */
using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
	public class ChromatogramInfo : IChromatogramInfo
	{
		public ChromatogramInfo(string providerString)
		{
			Id = providerString;
		}

		public string Id { get; private set; }

		public bool IsAdditionInfoValid { get; set; }

		public int Number { get; set; }

		public ChromatogramPurpose Purpose { get; set; }

		public DateTime DateTime { get; set; }

		public string SampleName { get; set; }

		public string SamplingPlace { get; set; }

		public string OperatorName { get; set; }

		public double Volume { get; set; }
	}
}
