namespace Welnovel.Analytic31.Combine.Calculations
{
	using System.ComponentModel;

	using Welnovel.Analytic3.SourceProcess;

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum PageOrientation
	{
		Portrait = 0,
		Landscape = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum ReportSaveHistory
	{
		No = 0,
		Yes = 1
	}

	/// <summary>
	/// Примечание к шаблону Xlsx (единственное значение - текст примечания из ресурсов).
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum ReportTemplateXlsxNote
	{
		Value = 0
	}
}
