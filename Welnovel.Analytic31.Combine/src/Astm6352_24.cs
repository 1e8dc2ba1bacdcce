/*
 * Registers ASTM 6352-24 as a separate calculation that uses the Astm6352Config default parameters
 * and the report built by Astm6352_19.ComposeReportSection under this Id.
 */
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
	#region Расчет для ASTM 6352-24 дистилляция бензинов, мазутов, ДТ
	/// <summary>
	/// Расчет для ASTM 6352-24 дистилляция бензинов, мазутов, ДТ
	/// </summary>
	public class Astm6352_24
	{
		#region Constructors, destructor
		public const string Id = "Astm6352_24";
		public const int Version = 12;

		public static CalculationSettings DefaultSettings() => new CalculationSettings
		{
			Id = Id,
			Version = Version,
			IsActive = true,
			IsEnabled = true,
			Parameters = new ObservableCollection<Parameter>(Astm6352Config.DefaultParameters())
		};

		/// <summary>
		/// Only the Id differs from Astm6352_19, which changes the section id and reference lookup
		/// while the calculation steps stay the same.
		/// </summary>
		public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName) =>
			Astm6352_19.ComposeReportSection(data, settings, Id, calcName);
		#endregion
	}
	#endregion
}
