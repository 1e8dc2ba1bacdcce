using System.Windows;
using Welnovel.Analytic31.UserControls.Controls.PDA;

namespace Welnovel.Analytic31.UserControls.Controls.SingleProcessWindowControls
{
	public enum SingleProcessViewType
	{
		/// <summary>
		/// Графическая часть - для сравнения.
		/// </summary>
		Process,
		/// <summary>
		/// Отчетная часть - таблица.
		/// </summary>
		Report
	}

}
