using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Controls.SingleProcessWindowControls;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
	/// <summary>
	/// Интерфейс данных 3Д графика для специального контрола.
	/// </summary>
	public interface IAnalytic31Graph3DControl : IAnalyticRecordRedrawControl, IAnalytic31ViewControl
	{
		Graph3DSettings Graph3DSettings { get; }
	}
}
