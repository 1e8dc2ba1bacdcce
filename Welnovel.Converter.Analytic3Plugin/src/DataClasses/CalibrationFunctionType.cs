/*
 * Kinds of calibration function, with Undefined as the default zero value.
 */
namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
	public enum CalibrationFunctionType
	{
		Undefined,
		Polinomial,
		Piecewise,
		Average
	}
}
