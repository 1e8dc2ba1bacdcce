using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.ASHeadSpace;

namespace Welnovel.Panel.Periphery.ASHeadSpaceClassic
{
	/// <summary>
	/// Method of the classic headspace: the sequence parameters and the syringe (the headspace
	/// model's own SyringeParam stage).
	/// </summary>
	public class HSCMethod : ASMethod<ASStage>
	{
		public HSCParameters Parameters { get; private set; }
		public SyringeParam SyringeParam { get; private set; }

		public HSCMethod()
		{
			Parameters = RegisterStage(new HSCParameters());
			SyringeParam = RegisterStage(new SyringeParam());
			FillOrder(Parameters, SyringeParam);
		}
	}

	public class HSCParameters : ASStage
	{
		/// <summary>
		/// Интервал анализа, мин: время анализа пробы не должно его превышать
		/// </summary>
		public Parameter<double> AnalyseInterval { get; private set; }

		/// <summary>
		/// Двойной ввод: виалы идут парами (1,2) и (3,4)
		/// </summary>
		public Parameter<bool> DoubleInjection { get; private set; }

		public HSCParameters()
		{
			Init("Параметры", true, "{3D0B6E51-2C9A-4F7E-9B1D-6A4E2C8F0B17}");
			AnalyseInterval = CreateParameter("Интервал анализа, мин", 30d, 0.017, 999d);
			DoubleInjection = CreateParameter("Двойной ввод", false);
		}
	}
}
