using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Welnovel.Panel.Common;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.ASHeadSpaceClassic.UserControls;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Periphery.ASHeadSpaceClassic
{
	/// <summary>
	/// Плагин классического парофазного дозатора (HSCModel): четыре термостатируемые виалы, шприц и
	/// игла с нагревом (TempParam). The first commit gives no device id, program or frame layout for
	/// it; these are this project's own: the sampler answers the id "10 13"; the program of an
	/// analysis is 01, the vial number, the second vial of a double injection (0 without), the sample
	/// volume in µl and the analysis interval in seconds (ushort each, little-endian); the
	/// temperature frame is 0A and the twelve TempParam values in tenths of a degree (short each, in
	/// TempParam order: measured values, then set points).
	/// </summary>
	public class HSCPlugin : ASCommonPlugin<HSCModel, ASStage>
	{
		public const string DeviceId = "10 13";

		private readonly Dictionary<TempParam, Param> _temperatures = new Dictionary<TempParam, Param>();

		public HSCPlugin()
			: base(() => new HSCModel(), "HeadSpaceClassic", "Парофазный дозатор (классический)")
		{
			Controls.Add(new Sequence());
			Controls.Add(new MethodEditList { EnableScrollBar = true, Title = "Метод" });
		}

		public override void Init()
		{
			_temperatures.Clear();
			RegisterParameter("HSCSyringeTemp", "Температура шприца", TempParam.Syringe);
			RegisterParameter("HSCNeedleTemp", "Температура иглы", TempParam.Needle);
			RegisterParameter("HSCVial1Temp", "Температура виалы 1", TempParam.Vial1);
			RegisterParameter("HSCVial2Temp", "Температура виалы 2", TempParam.Vial2);
			RegisterParameter("HSCVial3Temp", "Температура виалы 3", TempParam.Vial3);
			RegisterParameter("HSCVial4Temp", "Температура виалы 4", TempParam.Vial4);
		}

		protected override void ProcessRegister(Param param, string name, object value = null)
		{
			// A parameter the host gives without a category is shown as a state value under this name.
			if (param.Info.Category == ParamCategory.None)
			{
				param.Info.Category = ParamCategory.State;
				param.Info.Name = name;
			}
			_temperatures[(TempParam)value] = param;
		}

		public override bool CheckSupport(string id)
		{
			return id == DeviceId;
		}

		public override bool CanStartSequence(string state)
		{
			if (state == null)
				return !Model.HaveError;
			var model = new HSCModel();
			model.LoadFromBase64String(state);
			return !model.HaveError;
		}

		protected override byte[] Compile(HSCModel model, out ASVial vial)
		{
			vial = model.GetVial(CurrentAnalysis);
			if (vial == null)
				return null;
			if (!ASStatic.Host.PrepareAnalysis(this, vial.SampleInfo, StartChannel, new VialInfo { Number = vial.VialNumber.ToString(CultureInfo.InvariantCulture) }))
				return null;
			return CompileAnalysis(model, CurrentAnalysis);
		}

		/// <summary>
		/// The program of the analysis (see the class summary), or null when the model has no vial
		/// for it.
		/// </summary>
		public static byte[] CompileAnalysis(HSCModel model, int analysis)
		{
			var vial = (HSCVial)model.GetVial(analysis);
			if (vial == null)
				return null;
			// With double injection the vial is the first of its pair (1,2) or (3,4).
			var secondVial = model.Method.Parameters.DoubleInjection.Value ? vial.VialNumber + 1 : 0;
			var stream = new MemoryStream();
			stream.WriteByte(0x01);
			stream.WriteByte((byte)vial.VialNumber);
			stream.WriteByte((byte)secondVial);
			stream.Write(BitConverter.GetBytes((ushort)Math.Round(vial.Volume * 1000)), 0, 2);
			stream.Write(BitConverter.GetBytes((ushort)Math.Round(model.Method.Parameters.AnalyseInterval.Value * 60)), 0, 2);
			return stream.ToArray();
		}

		protected override void ProcessDataFromPeriphery(byte[] data)
		{
			ParseTempCadr(data, _temperatures);
		}

		/// <summary>
		/// Fills the registered temperatures from a temperature frame: a measured value goes to
		/// Measured, its set point (6 higher in TempParam) to Controlled. Other frames change nothing.
		/// </summary>
		public static bool ParseTempCadr(byte[] data, IDictionary<TempParam, Param> temperatures)
		{
			if (data == null || data.Length < 25 || data[0] != 0x0A)
				return false;
			foreach (TempParam temp in Enum.GetValues(typeof(TempParam)))
			{
				var value = BitConverter.ToInt16(data, 1 + 2 * ((int)temp - 1)) / 10.0;
				Param param;
				if ((int)temp <= 6 && temperatures.TryGetValue(temp, out param))
					param.Measured = value;
				else if ((int)temp > 6 && temperatures.TryGetValue((TempParam)((int)temp - 6), out param))
					param.Controlled = value;
			}
			return true;
		}
	}
}
