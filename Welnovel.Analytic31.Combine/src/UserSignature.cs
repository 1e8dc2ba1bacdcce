/*
 * Builds the report section that ends a report with an analyst signature line and an optional QR
 * code. DefaultSettings supplies two locked parameters: a layout string and a space-separated list
 * of QR field keys. GetReportSection reads both back by calculation name, deserializes the layout
 * to HeaderLayout and appends the HTML from GetQrCode. GetQrCode relies on the static _calcName
 * that GetReportSection assigns before calling it.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
	#region using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Web.Script.Serialization;

	using Welnovel.Analytic31.CommonClasses;
	using Welnovel.Analytic31.Combine.Base;
	using CalculationSettings = Welnovel.Analytic31.Combine.Base.CalculationSettings;
	using Welnovel.Analytic31.Combine.Properties;
	using Welnovel.Chromatogram.Model;
	using Welnovel.ReportHelper;

	#endregion

	public class UserSignature
	{
		public const string Id = "UserSignature";

		public const string UserSignatureLayout = "UserSignatureLayout";

		public const string SignatureQr = "UserSignatureQr";

		public const string QrSample = "Sample";

		public const string QrAnalysisDate = "AnalysisDate";

		public const string QrMethod = "Method";

		public const string QrReportDate = "ReportDate";

		public const string QrAnalyst = "Analyst";

		/// <summary>
		/// Shared by all calls: GetReportSection assigns it first and GetQrCode reads it, so it
		/// holds the most recent calculation name passed.
		/// </summary>
		private static string _calcName;

		/// <summary>
		/// Version 2 settings with two locked parameters; each QR Values entry joins a key and a
		/// second name with '|', and the part before the bar equals one of the Qr constants that
		/// GetQrCode replaces.
		/// </summary>
		public static CalculationSettings DefaultSettings()
		{
			CalculationSettings calc = new CalculationSettings
			{
				Id = Id,
				Version = 2,
				IsActive = true,
				IsEnabled = true,
				Parameters = new ObservableCollection<Parameter>
				{
					new Parameter
					{
						Name = UserSignatureLayout,
						IsLock = true,
						Value = "",
						Action = ActionId.UserSignatureLayout
					},
					new Parameter
					{
						Name = SignatureQr,
						IsLock = true,
						Value = "",
						Values =
							new List<string>
							{
								"Sample" + "|" + "UserSignatureQrSample",
								"AnalysisDate" + "|" + "UserSignatureQrAnalysisDate",
								"Method" + "|" + "UserSignatureQrMethod",
								"ReportDate" + "|" + "UserSignatureQrReportDate",
								"Analyst" + "|" + "UserSignatureQrAnalyst",
							},
						Action = ActionId.ListParameter,
					},
				}
			};

			return calc;
		}

		public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
		{
			_calcName = calcName;

			ReportSection result = new ReportSection
			{
				IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName)
			};

			// The layout is stored as JSON text; when deserialization yields null, a fallback line
			// shows the analyst label, a blank for the signature and the chromatogram's user name.
			string userSignatureLayoutString = CombineBase.GetValue(settings.Calculations, _calcName, UserSignatureLayout, "");
			JavaScriptSerializer j = new JavaScriptSerializer();
			HeaderLayout userSignatureLayout = j.Deserialize<HeaderLayout>(userSignatureLayoutString);
			string analyst = data.Package.Chromatogram.User;
			string html = "<div style=\"margin-top:20px;\">&nbsp;</div>";
			html += userSignatureLayout == null
							? "<div class=\"header\">" + Resources.CommonAnalyst + ": _______________ / " + analyst + " /</div>"
							: userSignatureLayout.GetHtmlByHeaderLayout(data.Package.Chromatogram.User);

			html += GetQrCode(data, settings);
			result.Html = html;
			return result;
		}

		private static string GetQrCode(CombineData data, CombineSettings settings)
		{
			Chromatogram chromatogram = data.Package.Chromatogram;
			// The stored value is split on single spaces, so "Sample Analyst" gives ["Sample",
			// "Analyst"] and an empty value gives one empty element.
			string[] qrData = CombineBase.GetValue(settings.Calculations, _calcName, SignatureQr, "").Split(' ');
			if (qrData.Length < 1)
			{
				return "";
			}

			// Each recognized key is replaced in place by chromatogram data; any other token,
			// including empty ones from doubled spaces, is kept as written.
			for (int i = 0; i < qrData.Length; i++)
			{
				switch (qrData[i])
				{
					case QrSample:
						qrData[i] = chromatogram.Sample.Name;
						break;
					case QrAnalysisDate:
						// The analysis date formatted as yyyy-MM-dd HH:mm:ss, followed by " #" and
						// the chromatogram number.
						qrData[i] = String.Format("{0:yyyy-MM-dd HH:mm:ss} #{1}",
						                          chromatogram.AnalyseDate,
						                          chromatogram.Number);
						break;
					case QrMethod:
						// The method is the last path segment of the chromatogram's parent after
						// Utils.UnPrefix processes it.
						string path = Utils.UnPrefix(chromatogram.Parent);
						qrData[i] = Path.GetFileName(path);
						break;
					case QrReportDate:
						// The report date is the local time at which the section is built, not a
						// stored value.
						qrData[i] = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
						break;
					case QrAnalyst:
						qrData[i] = chromatogram.User;
						break;
				}
			}

			// Each value becomes one line, so "Sample Analyst" yields the sample name, a newline,
			// then the user name; an empty result, such as from an empty setting, produces no QR
			// code.
			string codeText = string.Join("\n", qrData);
			if (string.IsNullOrEmpty(codeText))
			{
				return "";
			}


            // Renders a 100×100 QR image, encodes it as Base64 and inlines it as a right-aligned
            // PNG data URI, so the HTML needs no separate image file.
            string base64String = ReportExt.Bitmap2Base64(ReportExt.GetQrCode(codeText, 100, 100));
            return "<p style=\"margin-top:20px; text-align:right;\">" +
				       string.Format(@"<img src=""data:image/png;base64,{0}"" width=""{1}"" height=""{2}""/>",
				                     base64String, 100, 100) + "</p>";
		}
	}
}
