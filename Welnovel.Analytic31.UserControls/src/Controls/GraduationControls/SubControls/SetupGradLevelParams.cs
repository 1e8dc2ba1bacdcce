namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls
{
	/// <summary>
	///  Представляет класс параметров для устанволвения градуировочного уровня стандартного образца
	/// </summary>
	public class SetupGradLevelParams
	{

		/// <summary>
		/// Градуировочный уровень для стандартного образца 
		/// </summary>
		public int GradLevel { get; set; }

		/// <summary>
		/// Name of the standard sample the level is assigned to.
		/// </summary>
		public string StandartSample { get; set; }
	}
}
