/*
 * Wraps a chromatogram Peak together with its channel, component and chromatogram, and exposes the
 * peak's data plus the checkup results computed for it. Most result properties keep no field of
 * their own: each accessor hands its own MethodBase and the peak's Extras to GetValue or Setvalue
 * of WrapperBase, so the values are kept in the Peak's Extras. CalcCount and the RSD flags are
 * plain auto-properties held only by the wrapper. Clear resets the base state and the peak's
 * Sensitivity, and IsCalculatable tells whether the peak has the data the calculations need.
 */
using System;
using System.Diagnostics;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Reference;
using System.Reflection;

namespace Welnovel.Chromatogram.Checkup.Process
{
	[Serializable]
	[DebuggerDisplay("{Name}")]
	public abstract class PeakWrapperBase : WrapperBase
	{
		#region Props

		/// <summary>
		/// Peak and Channel are fixed by the constructor; Chromatogram has an internal setter and
		/// can be replaced after construction.
		/// </summary>
		internal Peak Peak { get; private set; }
		internal ChannelWrapper Channel { get; private set; }
		internal ChromatogramWrapper Chromatogram { get; set; }
		/// <summary>
		/// Component is the only wrapped object with a public setter.
		/// </summary>
		public Component Component { get; set; }

		#endregion Props

		#region Ctor

		/// <summary>
		/// Stores the arguments as given without checks; a null peak makes every Extras-backed
		/// property throw on access, and a null chromatogram makes ChromatogramAnalysisDate and
		/// ChromatogramNumber throw.
		/// </summary>
		public PeakWrapperBase(Peak peak, ChannelWrapper channel, Component component, ChromatogramWrapper chromatogram)
		{
			Peak = peak; Channel = channel; Component = component; Chromatogram = chromatogram;
		}

		#endregion Ctor

		#region Sensitivity

		/// <summary>
		/// Created from the wrapped Peak on the first read of Sensitivity and then reused for the
		/// lifetime of this wrapper.
		/// </summary>
		Sensitivity _sensitivity;
		public Sensitivity Sensitivity
		{
			get { return _sensitivity ?? (_sensitivity = new Sensitivity(Peak)); }
		}

		#endregion Sensitivity

		/// <summary>
		/// IsPermanent, Name and the other pass-through properties read the Peak on every call and
		/// hold no copy of its data.
		/// </summary>
		public bool IsPermanent { get { return Peak.IsPermanent; } }

		/// <summary>
		/// Получение уникальное имя пика(редактируемый).
		/// </summary>
		public String Name { get { return Peak.Name; } }
		public String ChannelName { get { return Channel.Name; } }
		/// <summary>
		/// Both read through the wrapper's Chromatogram, so they follow whatever chromatogram was
		/// last assigned to it.
		/// </summary>
		public DateTime ChromatogramAnalysisDate { get { return Chromatogram.Chromatogram.AnalyseDate; } }
		public Int32 ChromatogramNumber { get { return Chromatogram.Chromatogram.Number; } }

		/// <summary>
		/// Получение информации по концентрациям пика. (Аккредитованный).
		/// </summary>
		public PeakConcentration Concentration { get { return Peak.Concentration; } }

		/// <summary>
		/// Получения информации по распределению объема пика.
		/// </summary>
		public PeakCalculation Calculation { get { return Peak.Calculation; } }

		/// <summary>
		/// Получение информации по удерживанию пика.
		/// </summary>
		public PeakRetention Retention { get { return Peak.Retention; } }

		/// <summary>
		/// Получение информации по координатам точек пика.
		/// </summary>
		public PeakPoints Points { get { return Peak.Points; } }



		#region Checkup t.5.4.1 p.7
		/// <summary>
		/// GetValue receives false here; unlike most properties below, IsLeading has no
		/// CheckupClearable attribute.
		/// </summary>
		public Boolean IsLeading { get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, false); } set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_IsLeading); } }

		[CheckupClearable(double.NaN)]
		public Double AnalysisSensivity
		{
			// GetValue receives NaN, the same value that the CheckupClearable attribute names for
			// this property; the same pairing repeats for each Double result below.
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AnalysisSensivity); }
		}
		#endregion

		#region Checkup t.5.6.1.2 p.10

		[CheckupClearable(double.NaN)]
		public Double DetectingLimit
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_DetectingLimit); }
		}

		/// <summary>
		/// The units have an Extras entry of their own, written by their own setter and separate
		/// from DetectingLimit.
		/// </summary>
		[CheckupClearable("")]
		public String DetectingLimitUnits
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, ""); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_DetectingLimitUnits); }
		}

		/// <summary>
		/// This flag is the only clearable value whose attribute and GetValue argument are true,
		/// rather than false, NaN, an empty string or zero.
		/// </summary>
		[CheckupClearable(true)]
		public Boolean IsDetectingLimitNormal
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, true); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_IsDetectingLimitNormal); }
		}

		#endregion

		#region Checkup t.5.6.2 p.11

		[CheckupClearable(double.NaN)]
		public Double TopTimeSignalChange
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			// The signal-change setters pass an empty string where every other Extras-backed
			// setter passes a resource text.
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, ""); }
		}

		[CheckupClearable(double.NaN)]
		public Double AreaSignalChange
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, ""); }
		}

		[CheckupClearable(double.NaN)]
		public Double HeightSignalChange
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, ""); }
		}

		/// <summary>
		/// SignalChangeNormal and SignalChangeNormative have no CheckupClearable attribute, unlike
		/// the three change values above.
		/// </summary>
		public Boolean SignalChangeNormal
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, false); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, ""); }
		}

		public Double SignalChangeNormative
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, ""); }
		}

		#endregion

		#region Checkup t.5.6.5 p.15

		// Средний предел обнаружения
		[CheckupClearable(double.NaN)]
		public Double AverageDetectingLimit
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AverageDetectingLimit); }
		}

		// Средняя чувствительность анализа
		[CheckupClearable(double.NaN)]
		public Double AverageAnalysisSensivity
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AverageAnalysisSensivity); }
		}

		//t.5.7.4 p.19
		[CheckupClearable(false)]
		public Boolean IsTimeAnormal
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, false); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_IsTimeAnormal); }
		}

		//t.5.7.4 p.19
		[CheckupClearable(false)]
		public Boolean IsAreaAnormal
		{
			// Each of the three anomaly flags uses false both as its CheckupClearable value and as
			// its GetValue argument.
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, false); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_IsAreaAnormal); }
		}

		//t.5.7.4 p.19
		[CheckupClearable(false)]
		public Boolean IsHeightAnormal
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, false); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_IsHeightAnormal); }
		}

		// Средняя высота без аномальных пиков
		[CheckupClearable(double.NaN)]
		public Double AverageHeightWithoutAnormals
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AverageHeightWithoutAnormals); }
		}

		// Количество влиющих значений при подсчете средних параметров пика
		[CheckupClearable(0)]
		public Int32 CalcCount { get; set; }

		// Средняя площадь без аномальных пиков
		[CheckupClearable(double.NaN)]
		public Double AverageAreaWithoutAnormals
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AverageAreaWithoutAnormals); }
		}

		// Среднее время удерживания без аномальных пиков
		[CheckupClearable(double.NaN)]
		public Double AverageTimeWithoutAnormals
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AverageTimeWithoutAnormals); }
		}

		// Средняя высота без учета аномалий
		[CheckupClearable(double.NaN)]
		public Double AverageHeight
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AverageHeight); }
		}

		// Средняя площадь без учета аномалий
		[CheckupClearable(double.NaN)]
		public Double AverageArea
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AverageArea); }
		}

		// Среднее время без учета аномалий
		[CheckupClearable(double.NaN)]
		public Double AverageTime
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AverageTime); }
		}

		/// <summary>
		/// These flags are auto-properties: they are held only by this wrapper instance, are never
		/// written to Peak.Extras and start as false on each new wrapper. None of them has a
		/// CheckupClearable attribute.
		/// </summary>
		public Boolean RSDManualTimeNormal { get; set; }
		public Boolean RSDManualAreaNormal { get; set; }
		public Boolean RSDManualHeightNormal { get; set; }
		public Boolean RSDAutosamplerTimeNormal { get; set; }
		public Boolean RSDAutosamplerAreaNormal { get; set; }
		public Boolean RSDAutosamplerHeightNormal { get; set; }
		public Boolean RSDCapillaryNormal { get; set; }

		/// <summary>
		/// The relative MDS values and their WithoutAnormals counterparts below each have their own
		/// Extras entry and resource text; nothing in this class computes one from another.
		/// </summary>
		[CheckupClearable(double.NaN)]
		public Double TimeRelativeMDS
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_TimeRelativeMDS); }
		}

		[CheckupClearable(double.NaN)]
		public Double AreaRelativeMDS
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AreaRelativeMDS); }
		}

		[CheckupClearable(double.NaN)]
		public Double HeightRelativeMDS
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_HeightRelativeMDS); }
		}

		[CheckupClearable(double.NaN)]
		public Double TimeRelativeMDSWithoutAnormals
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_TimeRelativeMDSWithoutAnormals); }
		}

		[CheckupClearable(double.NaN)]
		public Double AreaRelativeMDSWithoutAnormals
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AreaRelativeMDSWithoutAnormals); }
		}

		[CheckupClearable(double.NaN)]
		public Double HeightRelativeMDSWithoutAnormals
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_HeightRelativeMDSWithoutAnormals); }
		}

		[CheckupClearable(double.NaN)]
		public Double TimeMDS
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_TimeMDS); }
		}

		[CheckupClearable(double.NaN)]
		public Double AreaMDS
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_AreaMDS); }
		}

		[CheckupClearable(double.NaN)]
		public Double HeightMDS
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, double.NaN); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_HeightMDS); }
		}


		/// <summary>
		/// IsCheckup passes false to GetValue and has no CheckupClearable attribute.
		/// </summary>
		public Boolean IsCheckup
		{
			get { return GetValue(MethodBase.GetCurrentMethod(), Peak.Extras, false); }
			set { Setvalue(MethodBase.GetCurrentMethod(), Peak.Extras, value, Resources.PeakWrapper_IsCheckup); }
		}

		#endregion

		/// <summary>
		/// Clears the base state first and then Sensitivity with the same attribute type. Reading
		/// Sensitivity creates it from the Peak if it was never used before, so this call never
		/// skips it.
		/// </summary>
		public override void Clear(Type clearableAttributeType)
		{
			base.Clear(clearableAttributeType);
			Sensitivity.Clear(clearableAttributeType);
		}

		// Проверка возможности обработки пика
		public Boolean IsCalculatable
		{
			// True only if height and area are positive, Points exists and the top time is
			// positive, with none of the three values NaN. The Points null check comes before
			// Points.Top, so the short-circuit && keeps a missing Points from throwing. Example:
			// height 12.5, area 340 and top time 0 give false; with a top time of 2.1 the result
			// is true.
			get
			{
				return Calculation.Height > 0
					&& Calculation.Area > 0
					&& Points != null
					&& Points.Top.Time > 0
					&& !double.IsNaN(Calculation.Height)
					&& !double.IsNaN(Calculation.Area)
					&& !double.IsNaN(Points.Top.Time);
			}
		}
	}
}
