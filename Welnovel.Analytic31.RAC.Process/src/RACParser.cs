/*
 * Holds RAC sets and converts them to and from their text form. RACData.Parse turns text into RAC
 * objects, each a name plus a list of criteria, and GetText writes them back in the same layout.
 * The lazily created RACData.Instance keeps the current sets and raises a change notice when they
 * are replaced. RAC.Calculate runs every criterion over the points and collects one RACSingle per
 * criterion into a RACResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.RAC.Process.Properties;

// ReSharper disable InconsistentNaming

namespace Welnovel.Analytic31.RAC.Process
{
	public class RAC
	{
		public RAC(string name)
		{
			Name = name;
			Elements = new List<RACElementBase>();
		}

		public string Name { get; private set; }
		public List<RACElementBase> Elements { get; set; }

		/// <summary>
		/// Status is true only if every element passes, and an empty set passes. Every element is
		/// still checked after a failure, so each row gets its result.
		/// </summary>
		public RACResult Calculate(RACPoint[] points)
		{
			var items = new List<RACSingle>();
			bool status = true;
			foreach (var element in Elements)
			{
				var rc = new RACSingle();
				rc.Mass = element.Mass;
				rc.TextRAC = element.TextRAC;
				double result;
				rc.Status = element.Check(points, out result);
				rc.Result = result;
				status = status && rc.Status;
				items.Add(rc);
			}

			return new RACResult { Status = status, Items = items.ToArray() };
		}
	}

	public class RACResult
	{
		public bool Status { get; set; }
		public RACSingle[] Items { get; set; }
		public Welnovel.Chromatogram.Model.IReportRender Spectr { get; set; }
		public override string ToString()
		{
			var sb = new StringBuilder();
			foreach (var item in Items)
			{
				sb.AppendLine(item.ToString());
			}
			return sb.ToString();
		}
	}

	public class RACSingle
	{
		public int Mass { get; set; }
		public string TextRAC { get; set; }
		public double Result { get; set; }
		public bool Status { get; set; }

		public override string ToString()
		{
			return string.Format("{0}  {1} {2} {3}", Mass, TextRAC, Result, Status?"Pass":"Failed");

		}
	}

	public class RACData : BasePropertyChanged
	{
		private static RACData _instance;
		private RAC[] _raCs;

		public static RACData Instance
		{
			get { return _instance ?? (_instance = new RACData()); }
		}

		private RACData() {}

		public static RAC[] Parse(string text)
		{
			// Null text falls back to the built-in set text, and lines split on CRLF only.
			var lines = (text ?? Resources.RAC).Split(new []{"\r\n"}, StringSplitOptions.None);
			var racs = new List<RAC>();
			RAC rac = null;
			foreach (var _line in lines)
			{
				// A blank line closes the current set, and later lines wait for a new header.
				if (string.IsNullOrWhiteSpace(_line))
				{
					// был разделитель
					if (rac != null)
					{
						racs.Add(rac);
						rac = null;
					}
					continue;
				}

				// For a header line, one containing EPA is taken whole as the name. Otherwise only
				// a line starting with @ after leading spaces starts a set, named by the rest.
				// Other lines before a header are skipped.
				if (rac == null)
				{
					// нет елементов еще в rac значит это название rac
					if (_line.Contains("EPA")) rac = new RAC(_line);
					else
					{
						var line2 = _line.TrimStart();
						if (line2.StartsWith("@")) rac = new RAC(line2.Substring(1, line2.Length - 1));
					}
				}
				else
				{
					var line = _line.ToLowerInvariant();
					// The mass is the first run of digits in the line; a failed read returns -1
					// and the line is skipped.
					var mass = ParseIntValue(line, 0, false);
					if (mass >= 0)
					{
						var isAnd =false;
						// есть и это отношение, работает с 2 масами (или)
						var iOr = line.IndexOf(" or ", StringComparison.InvariantCultureIgnoreCase);
						// или и (работает с 2 масами)
						if (iOr <= 0)
						{
							// Tried only when " or " is not found past the start. If neither word
							// appears, iOr stays negative and the line becomes a single element.
							iOr = line.IndexOf(" and ", StringComparison.InvariantCultureIgnoreCase);
							isAnd = true;
						}

						if (iOr > 0)
						{
							var logic = new RACLogic { Mass = mass, IsAnd = isAnd };
							logic.Element1 = GetRACElement(line.Substring(0, iOr));
							// The second part keeps the joining word in its text, and both parts
							// get their mass later from RACLogic.Check.
							logic.Element2 = GetRACElement(line.Substring(iOr));
							rac.Elements.Add(logic);
						}
						else
						{
							// The whole line, mass included, goes to GetRACElement, which reads
							// the criterion numbers by position around -, <, > and the line end.
							var element = GetRACElement(line);
							element.Mass = mass;
							rac.Elements.Add(element);
						}
					}
				}
			}

			// Text without a trailing blank line still keeps its last set.
			if (rac != null) racs.Add(rac);

			return racs.ToArray();
		}

		public static string GetText(RAC[] racs)
		{
			if (racs == null) return string.Empty;
			var sb = new StringBuilder();
			
			foreach (var rac in racs)
			{
				// Names without EPA get an @ so that Parse recognises them as headers again.
				var name = rac.Name.Contains("EPA") ? "" : "@";
				sb.AppendLine(name + rac.Name);
				sb.AppendLine("Mass (m/z)\tRelative Abundance Criteria");
				foreach (var e in rac.Elements)
				{
					sb.AppendLine(e.ToString());
				}
				sb.AppendLine();
			}
			return sb.ToString();
		}

		public static string LoadFromFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName)) return null;
			using (Utils.TryImpersonate())
			{
				return System.IO.File.ReadAllText(fileName, Encoding.UTF8);
			}
		}

		public static string ParseFileText(string fileName)
		{
			return ParseText(LoadFromFile(fileName));
		}

		public static string ParseText(string text)
		{
			return GetText(Parse(text));
		}

		public void SetTextPresentation(string text)
		{
			RACs = Parse(text);
		}

		public string GetTextPresentation()
		{
			return GetText(RACs);
		}

		/// <summary>
		/// Any read or parse failure, including an unrecognised criterion, is logged and the
		/// built-in set is loaded instead; an empty file name also yields the built-in set.
		/// </summary>
		public void LoadFromFile(string fileName, bool force)
		{
			try
			{
				var text = LoadFromFile(fileName);
				SetTextPresentation(text);
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex);
				SetTextPresentation(null);
			}
		}

		/// <summary>
		/// Checks -, &lt;, &gt; in that order, so a line holding several is handled by the first
		/// one found. A line mentioning base makes the base-peak variant, and unrecognised text
		/// throws.
		/// </summary>
		private static RACElementBase GetRACElement(string value)
		{
			// определяем тип данных что пришло, Range, Less, Bigger, BasePeak, BasePeakRange, Present
			RACElementBase element = null;

			if (value.Contains("-"))
			{
				// Range or BasePeakRange
				double min;
				double max;
				var mass = ParseRange(value, out min, out max);
				if (mass > 0)
				{
					element = new RACRange { RelMass = mass, MinIntensityPercent = min, MaxIntensityPercent = max };
				}
				else if (mass == 0)
				{
					element = new RACBasePeakRange { MinIntensityPercent = min, MaxIntensityPercent = max };
				}
				
			}
			else if (value.Contains("<"))
			{
				// Less or LessBase
				double limit;
				var mass = ParseLessBig(value, out limit);
				if (mass > 0)
				{
					element = new RACLess { RelMass = mass, MaxIntensityPercent = limit };
				}
				else if (mass == 0)
				{
					element = new RACLessBasePeak { MaxIntensityPercent = limit };
				}
			}
			else if (value.Contains(">"))
			{
				// Bigger
				double limit;
				var mass = ParseLessBig(value, out limit);
				if (mass > 0)
				{
					// Bigger
					element = new RACBigger { RelMass = mass, MinIntensityPercent = limit };
				}
				else if (mass == 0)
				{
					// BiggerBase
					element = new RACBiggerBasePeak { MinIntensityPercent = limit };
				}
			}
			else
			{
				if (value.Contains("present")) return new RACPresent();
				if (value.Contains("base")) return new RACBasePeak();
			}

			if (element == null) throw new Exception(string.Format("Невозможно распознать {0}", value));
			return element;
		}

		/// <summary>
		/// Example: "43\t\t10-20% of m/z 41" gives min 10, read backwards from just before the
		/// dash, and max 20, read forwards. The mass 41 is read backwards from the end. Only digits
		/// are collected, so the limits are whole numbers.
		/// </summary>
		private static int ParseRange(string value, out double min, out double max)
		{
			var i = value.IndexOf('-');
			min = ParseIntValue(value, i-1, true);
			max = ParseIntValue(value, i+1, false);

			if (value.Contains("base")) return 0;

			return ParseIntValue(value, value.Length - 1, true);
		}

		private static int ParseLessBig(string value, out double limit)
		{
			var i = value.IndexOf('<');
			if (i <= 0) i = value.IndexOf('>');
			// Reads forwards from the sign and gives up after two non-digits. "< 15% of m/z 36"
			// gives 15, while "< of m/z 36" gives -1, which is taken as 100.
			limit = ParseIntValue(value, i, false, 2);
			if (limit < 0) limit = 100;
			if (value.Contains("base")) return 0;
			return ParseIntValue(value, value.Length - 1, true);
		}

		/// <summary>
		/// Skips leading non-digits (up to maxSearch of them, else returns -1), then collects
		/// digits until the next non-digit. With isDown it walks left and inserts each digit in
		/// front, so the number keeps its order. Any exception, such as a start index out of range,
		/// gives -1.
		/// </summary>
		private static int ParseIntValue(string value, Int32 startIndex, bool isDown, Int32 maxSearch = 1000)
		{
			try
			{
				// начало указано на начало числа
				var sb = new StringBuilder();
				var first = true;
				var i = 0;
				var j = startIndex;
				do
				{
					i++;
					var c = value[j];
					var digit = char.IsDigit(c);
					if (first)
					{
						if (digit) first = false;
					}
					
					if (digit)
					{
						if (isDown) sb.Insert(0, c);
						else sb.Append(c);
					}
					else
					{
						if (!first) break;
						if (i > maxSearch) return -1;
					}
					j += isDown ? -1 : 1;
				} while (j >= 0 && j < value.Length);
				return (int)Utils.ToDouble(sb .ToString());
			}
			catch (Exception)
			{
				return -1;
			}
		}

		public RAC[] RACs
		{
			get { return _raCs; }
			private set
			{
				_raCs = value;
				OnPropertyChanged("RACs");
			}
		}
	}
}
