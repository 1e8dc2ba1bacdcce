using Welnovel.A4MSD.SearchResult.Common;

namespace Welnovel.Analytic31.UserControls.Windows
{
	/// <summary>
	/// Делегат для получения расширенной информации компонента.
	/// </summary>
	/// <param name="component">компонент.</param>
	/// <returns>расширенный результат.</returns>
	public delegate Welnovel.Analytic31.CommonClasses.NISTAdvancedInfo AdvancedInfoDelegate(NISTComponent component);
}
