/*
 * Extends the view-control contract with a single member that returns every column handler of a
 * grid-based view.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Интерфейс пользовательского контрола Analytic31
	/// </summary>
	public interface IAnalytic31ViewControlDataGrid : IAnalytic31ViewControl
	{
		ColumnHandler[] GetAllColumnHandlers();
	}
}
