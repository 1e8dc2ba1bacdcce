using GasCalculator2.Helpers;
using GasCalculator2.Properties;
using System.ComponentModel;

namespace GasCalculator2
{
	/// <summary>
	/// Служит для обработки таблицы DEAN, при возможном отключении соотв. установки.
	/// Содержит перечень строк с формулами, расчитывающих перепад давления на колонке и флоу через капилляр
	/// </summary>
	public enum DeanSelectedRow
	{
        /// <summary>
        /// Default has an empty description, so the "no row" choice displays as blank.
        /// </summary>
        [Description("")] Default,
        [LocalizedDescription("MakeupPressure_Enum", typeof(Resources))] MakeupPressure,
		[LocalizedDescription("InputPressure_Enum", typeof(Resources))] InputPressure,
        [LocalizedDescription("OutputPressure1_Enum", typeof(Resources))] OutputPressure1,
        [LocalizedDescription("OutputPressure2_Enum", typeof(Resources))] OutputPressure2,
        [LocalizedDescription("Column1_Enum", typeof(Resources))] Column1,
        [LocalizedDescription("Column2_Enum", typeof(Resources))] Column2,
        [LocalizedDescription("Capillar_Enum", typeof(Resources))] Capillar
	}

    /// <summary>
    /// Values are in kPa unless a converter is given this unit; PSI and BAR are only display units.
    /// </summary>
    public enum PressureUnit
    {
        [LocalizedDescription("Kpa_Enum", typeof(Resources))] KPA,
        /// <summary>
        /// psi is not localized and reads the same in every language.
        /// </summary>
        [Description("psi")] PSI,
        [LocalizedDescription("Bar_Enum", typeof(Resources))] BAR
    }
}
