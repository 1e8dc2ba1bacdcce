/*
 * Holds the method-wide autosampler settings: vial and evaporator depths, washing type, double
 * injection and the two vial options, each created as a Parameter. The constructor binds the depth
 * limits and the syringe to configuration keys, then applies visibility and enablement once. Depth
 * parameters are restyled whenever their value or limits change, so an exact minimum or maximum is
 * marked. A syringe change caps the evaporator depth and may reset washing from Top to None. A
 * washing change re-enables or clears the vial options and reruns the syringe check.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.AS2M
{
	public class AS2MParameters : AS2MStage
	{
		public Parameter<double> VialDepth { get; private set; }
		public Parameter<double> EvaporatorDepth { get; private set; }
		public Parameter<bool> DoubleInjection { get; private set; }
		public Parameter<bool> Use3SlivVials { get; private set; }
		public Parameter<bool> Use4SlivVials { get; private set; }
		public Parameter<TypeWashing> TypeWashing { get; private set; }


		/// <summary>
		/// Static callback required by the dependency property; it forwards to the instance whose
		/// Syringe changed.
		/// </summary>
		private static void SyringePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AS2MParameters)d).SyringeChanged();
		}

		[Localizable(false)]
		public static readonly DependencyProperty SyringeProperty = DependencyProperty.Register("Syringe",
			typeof(ASSyringe), typeof(AS2MParameters), new PropertyMetadata(null, SyringePropertyChanged));

		[Browsable(false)]
		public ASSyringe Syringe
		{
			get
			{
				return (ASSyringe)GetValue(SyringeProperty);
			}
			set
			{
				SetValue(SyringeProperty, value);
			}
		}

		public AS2MParameters()
		{
			Init(Properties.Resources.AS2MParameters_Name, true);
			IsSpecialParams = true;
			TypeWashing = CreateParameter(Properties.Resources.AS2MParameters_TypeWashing, Welnovel.Panel.Periphery.AS2M.TypeWashing.None);
			// Removing before adding keeps the handler attached exactly once.
			TypeWashing.PropertyChanged -= TypeWashingChanged;
			TypeWashing.PropertyChanged += TypeWashingChanged;

			// Both depths start at their configured maximum, within the configured min/max range.
			VialDepth = CreateParameter(Properties.Resources.AS2MParameters_VialDepth,
				(double)ASStatic.Config.MaxVialDepth, ASStatic.Config.MinVialDepth, ASStatic.Config.MaxVialDepth);

			EvaporatorDepth = CreateParameter(Properties.Resources.AS2MParameters_EvaporatorDepth,
				(double)ASStatic.Config.MaxEvaporatorDepth, ASStatic.Config.MinEvaporatorDepth, ASStatic.Config.MaxEvaporatorDepth);

			SubscribeDepth(VialDepth);
			SubscribeDepth(EvaporatorDepth);

			DoubleInjection = CreateParameter(Properties.Resources.AS2MParameters_DoubleInjection, false);
			Use3SlivVials = CreateParameter(Properties.Resources.AS2MParameters_Use3SlivVials, true);
			Use4SlivVials = CreateParameter(Properties.Resources.AS2MParameters_Use4SlivVials, true);
			// These bindings keep the depth limits and the syringe in step with later
			// configuration changes.
			ASStatic.AddConfigBinding("MaxVialDepth", VialDepth, Parameter<double>.MaxProperty);
			ASStatic.AddConfigBinding("MinVialDepth", VialDepth, Parameter<double>.MinProperty);
			ASStatic.AddConfigBinding("MaxEvaporatorDepth", EvaporatorDepth, Parameter<double>.MaxProperty);
			ASStatic.AddConfigBinding("MinEvaporatorDepth", EvaporatorDepth, Parameter<double>.MinProperty);
			ASStatic.AddConfigBinding("Syringe", this, SyringeProperty);
			// Called explicitly so visibility is set before first use. SetupEnabled then clears
			// both vial options, because washing starts as None and their true defaults would
			// otherwise stand.
			ASTypeChanged();
			SetupEnabled();
		}

		private void SubscribeDepth(Parameter<double> param)
		{
			param.PropertyChanged -= Depth_PropertyChanged;
			param.PropertyChanged += Depth_PropertyChanged;
			CheckParam(param);
		}

		private void Depth_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Parameter<double> param = sender as Parameter<double>;
			if (param == null)
				return;
			// Limit changes restyle too, because a value that was not at a bound may become one.
			if (e.PropertyName == "Value" || e.PropertyName == "MaxThreadSafe" || e.PropertyName == "MinThreadSafe")
				CheckParam(param);
		}

		private void CheckParam(Parameter<double> param)
		{
			// Exact comparison, so only a value equal to a bound is marked: with limits 5 and 40,
			// a value of 40 turns blue with the maximum hint, while 39.9 clears the style.
			double value = param.Value;
			// ReSharper disable CompareOfFloatsByEqualityOperator
			if (value == param.Min)
			{
				param.Foreground = Brushes.DarkGreen;
				param.Hint = Properties.Resources.AS2MParameters_CheckParam_Минимальное__безопасное__значение_глубины;
			}
			else if (value == param.Max)
			{
				param.Foreground = Brushes.Blue;
				param.Hint = Properties.Resources.AS2MParameters_CheckParam_ВНИМАНИЕ__Это_максимальное_значение_глубины;
			}
			else
			{
				param.Foreground = null;
				param.Hint = null;
			}
			// ReSharper restore CompareOfFloatsByEqualityOperator
		}

		private void SyringeChanged()
		{
			ASSyringe syringe = Syringe;
			if (syringe == null)
				return;
			// The syringe's own evaporator depth limit wins; without one the configured maximum is
			// used.
			EvaporatorDepth.Max = syringe.MaxEvaporatorDepth ?? ASStatic.Config.MaxEvaporatorDepth;
			// Top washing is dropped when the syringe does not allow up washing.
			if (!syringe.IsUpWashingEnabled && TypeWashing.Value == Periphery.AS2M.TypeWashing.Top)
				TypeWashing.Value = Periphery.AS2M.TypeWashing.None;
		}

		private void TypeWashingChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Value")
			{
				// Enablement runs first, then the syringe check, which may itself move the washing
				// type back to None.
				SetupEnabled();
				SyringeChanged();
			}
		}

		private void SetupEnabled()
		{
			// ReSharper disable InconsistentNaming
			bool __Top = TypeWashing.Value == Periphery.AS2M.TypeWashing.Top;
			// Both vial options apply only with Top washing; any other type disables and unchecks
			// them.
			Use3SlivVials.IsEnabled = __Top;
			Use4SlivVials.IsEnabled = __Top;
			if (!__Top)
			{
				Use3SlivVials.Value = false;
				Use4SlivVials.Value = false;
			}
			// ReSharper restore InconsistentNaming
		}

		protected sealed override void ASTypeChanged()
		{
			SetupVisibility();
		}
		protected sealed override void IsSpecialEditionChanged()
		{
			SetupVisibility();
		}

		[Browsable(false)]
		public bool DoubleInjectionVisible
		{
			get
			{
				return _doubleInjectionVisible;
			}
			set
			{
				_doubleInjectionVisible = value;
				SetupVisibility();
			}
		}

		private bool _doubleInjectionVisible = true;
		private void SetupVisibility()
		{
			// DoubleInjection shows only if DoubleInjectionVisible allows it and the device type
			// is ASE2MII or ASE2MLVI128.
			DoubleInjection.IsVisible = _doubleInjectionVisible &&
				(ASType == ASType.ASE2MII || ASType == ASType.ASE2MLVI128);
			// Each vial option belongs to one device type; the special edition hides both.
			if (!IsSpecialEdition2M)
			{
				Use3SlivVials.IsVisible = ASType == ASType.ASE2MI;
				Use4SlivVials.IsVisible = ASType == ASType.ASE2MLVI;
			}
			else
			{
				Use3SlivVials.IsVisible = false;
				Use4SlivVials.IsVisible = false;
			}
		}
	}
}
