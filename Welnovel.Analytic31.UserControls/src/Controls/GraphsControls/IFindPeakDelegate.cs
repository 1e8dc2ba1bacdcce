using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
	/// <summary>
	/// Делегат для поиска пика.
	/// </summary>
	/// <param name="channel">канал.</param>
	/// <param name="component">компонент.</param>
	/// <param name="mass">масса.</param>
	/// <param name="time">время.</param>
	/// <returns>найденный пик.</returns>
	public delegate Peak FindPeakDelegate(Channel channel, Peak component, double mass, double time);
}
