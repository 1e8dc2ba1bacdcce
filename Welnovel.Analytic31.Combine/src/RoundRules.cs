/*
 * Holds rounding and formatting rules for reported values, plus a named set of them that stores
 * itself as XML in an Extra object. Every RoundRule setter raises PropertyChanged. RoundRules
 * subscribes to all its rules and reserializes itself into its Extra on any change. FromExtra
 * restores the set from that XML and falls back to defaults when the value is missing, not a
 * string or unreadable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
	[Serializable]
	public class RoundRule: INotifyPropertyChanged
	{
		/// <summary>
		/// The event's backing field is excluded from binary serialization, so subscribers are not
		/// serialized with the rule.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;


		private int _roundLen;
		public int RoundLen
		{
			get { return _roundLen; }
			set 
			{ 
				_roundLen = value;
				// Values are clamped to 2..15, so the 0 given to the uncertainty rule below is
				// stored as 2.
				if (_roundLen < 2) _roundLen = 2;
				if (_roundLen > 15) _roundLen = 15;
				PropertyChanged.Raise(this, "RoundLen");
			}
		}

		private string _name;
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				PropertyChanged.Raise(this, "Name");
			}
		}

		private RoundType _roundType;

		public RoundType RoundType
		{
			get { return _roundType; }
			set 
			{
				_roundType = value;
				PropertyChanged.Raise(this, "RoundType");
			}
		}

		internal double Round(double number)
		{
			if (Double.IsNaN(number)) return number;
			switch (RoundType)
			{
				case RoundType.SignDigits:
					return RoundComparer.SdRound(number, RoundLen);
				case RoundType.DecimalDigits:
					return RoundComparer.RoundAwayFromZero(number, RoundLen);
				case RoundType.Uncert:
					// Uncertainty rounding ignores RoundLen.
					return RoundComparer.UncertRoundFint(number);
				default:
					return number;
			}
		}

		internal string GetExpString(double number)
		{
			if (Double.IsNaN(number)) return "-";

			// The backing field is 0 until RoundLen is set, hence the clamp; RoundLen 3 gives
			// format 0.00e+00, three significant digits in exponent form.
			var exp = RoundLen - 1;
			if (exp < 0) exp = 0;

			var format = string.Format("0.{0}e+00", new string('0', exp));
			return number.ToString(format);
		}

		internal string GetRoundedString(double number)
		{
			if (Double.IsNaN(number)) return "-";
			var roundedValue = Round(number);
			// The fixed format always shows RoundLen decimals, e.g. f2, whichever rounding type
			// was applied.
			var format = "f" + RoundLen;
			return roundedValue.ToString(format);
		}
	}

	[Serializable]
	public class RoundRules
	{
		private Extra _extra;

		public RoundRule DetectLimitRule { get; set; }
		public RoundRule SignalNoiseRule { get; set; }
		public RoundRule PeakResolutionRule { get; set; }
		public RoundRule GradKoefRule { get; set; }
		public RoundRule RazmaxGradKoefRule { get; set; }
		public RoundRule SeparateConcRule { get; set; }
		public RoundRule GsoProbeRule { get; set; }
		public RoundRule AvgOtnUncertRule { get; set; }
		public RoundRule AvgConcAbsUncertRule { get; set; }

		/// <summary>
		/// Reflection gathers every public RoundRule property, so a new rule property is subscribed
		/// automatically; XmlIgnore keeps this list out of the XML.
		/// </summary>
		[XmlIgnore]
		public IEnumerable<RoundRule> RoundRulesList
		{
			get
			{
				return GetType()
					.GetProperties()
					.Select(property => property.GetValue(this, null))
					.OfType<RoundRule>();
			}
		}

		public RoundRules()
		{
			DetectLimitRule = new RoundRule { RoundLen = 2, Name = Resources.CommonMdl };
			SignalNoiseRule = new RoundRule { RoundLen = 2, Name = Resources.CommonSignalNoise };
			PeakResolutionRule = new RoundRule { RoundLen = 2, Name = Resources.CommonResolution };
			GradKoefRule = new RoundRule { RoundLen = 6, Name = Resources.Gost57975CalibrationFactor };
			RazmaxGradKoefRule = new RoundRule { RoundLen = 2, Name = Resources.Gost54484RoundRelativeRangeGradCoeffs };
			SeparateConcRule = new RoundRule { RoundLen = 2, Name = Resources.Gost54484RoundConcsIndividMeasures };
			GsoProbeRule = new RoundRule { RoundLen = 2, Name = Resources.Gost54484RoundRelativeGsoDeviation };
			AvgOtnUncertRule = new RoundRule { RoundLen = 2, Name = Resources.Gost54484RoundRelativeUncertaintyofAverageConc };
			AvgConcAbsUncertRule = new RoundRule { RoundType = RoundType.Uncert, RoundLen = 0, Name = Resources.Gost54484RoundAverageConcAndAbsoluteUnc };
			SubscribeRules();
		}

		void SubscribeRules()
		{
			foreach (var rule in RoundRulesList)
			{
				// Removing before adding keeps a rule from being subscribed twice when this runs
				// again.
				rule.PropertyChanged -= RuleChanged;
				rule.PropertyChanged += RuleChanged;
			}
		}

		private void RuleChanged(object sender, PropertyChangedEventArgs e)
		{
			// With no Extra attached ToExtra returns at once, so rules from the plain constructor
			// are never persisted.
			ToExtra(_extra, this);
		}

		public static RoundRules FromExtra(Extra source)
		{
			// A null source yields defaults with no Extra, never saved; a non-string value yields
			// defaults bound to the source and overwritten on the first change.
			if (source == null) return new RoundRules();
			if (source.Value == null) return new RoundRules() { _extra = source };
			if (!(source.Value is string)) return new RoundRules { _extra = source };

			var serializer = new XmlSerializer(typeof(RoundRules));
			var xml = source.Value.ToString();
			RoundRules rules;
			try
			{
				var v = serializer.Deserialize(XmlReader.Create(new StringReader(xml))) as RoundRules;
				if (v == null) { v = new RoundRules(); v._extra = source; }
				rules = v;
			}
			catch (Exception)
			{
				// Unreadable XML falls back to defaults, still bound to the source below.
				rules = new RoundRules();
			}

			rules._extra = source;
			// Deserialization replaces the rule objects the constructor subscribed to, so the new
			// ones are subscribed here.
			rules.SubscribeRules();
			return rules;
		}

		public static void ToExtra(Extra target, RoundRules source)
		{
			if (target == null) return;
			if (source == null) return;
			XmlSerializer serializer = new XmlSerializer(typeof(RoundRules));
			var builder = new StringBuilder();
			serializer.Serialize(new XmlTextWriter(new StringWriter(builder)), source);
			var xml = builder.ToString();
			target.Value = xml;
		}
	}
}
