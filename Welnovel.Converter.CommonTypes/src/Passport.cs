/*
 * Plain data record describing one chromatogram's passport. IsValid starts as true and every other
 * member keeps its type default until set.
 */
using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.General;

namespace Welnovel.Converter.CommonTypes
{
	public class Passport
	{
		public Passport()
		{
			IsValid = true;
		}

		public ChromatogramNumber Number { get; set; }

		public DateTime Date { get; set; }

		public string Name { get; set; }

		public string Analyst { get; set; }

		public string Sample { get; set; }

		public string Purpose { get; set; }

		public bool IsValid { get; set; }

		public string SamplingPlace { get; set; }

		public string Path { get; set; }

		public DateTime LastWrite { get; set; }

		public double Volume { get; set; }

		public string Parent { get; set; }

		public bool IsReject { get; set; }

		public string Comments { get; set; }
		
		/// <summary>
		/// CalcType comes from the chromatogram model namespaces.
		/// </summary>
		public CalcType CalcType { get; set; }
	}
}
