/*
 * Renders the closing signature block of a report as HTML. The block has a spacer, then a
 * signature line, then an optional QR code. The signature line follows a JSON layout stored in the
 * section settings, or a default "analyst: ____ / user /" line when the layout is absent.
 * GetQrCode reads a space-separated list of field ids from the settings and replaces each known id
 * with a value from the chromatogram. It joins the results one per line and embeds them as a
 * 100×100 PNG data URI. Default must run before Version holds 2.
 */
using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Report2.Properties;
using System.Web.Script.Serialization;
using IO = System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace Welnovel.Chromatogram.Report2.Sections
{
    public class UserSignature
    {
        /// <summary>
        /// Stays 0 until Default assigns it, so code that reads it before any template is built
        /// sees 0.
        /// </summary>
        public static int Version { get; set; }

        public const string Id = "UserSignature";
        public const string UserSignatureLayout = "UserSignatureLayout";
        public const string SignatureQr = "UserSignatureQr";

        /// <summary>
        /// These ids are stored as space-separated words in the UserSignatureQr value, and
        /// GetQrCode matches on them. Each one is paired in Default with a resource key after a
        /// "|".
        /// </summary>
        public const string QrSample = "Sample";
        public const string QrAnalysisDate = "AnalysisDate";
        public const string QrMethod = "Method";
        public const string QrReportDate = "ReportDate";
        public const string QrAnalyst = "Analyst";

        /// <summary>
        /// Sets the shared Version as a side effect, then stamps it into the new template.
        /// </summary>
        public static SettingsSection Default()
        {
            Version = 2;
            var result = new SettingsSection()
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = true,
                Parameters = new ObservableCollection<Parameter>()
                {
                    new Parameter()
                    {
                          // The layout holds JSON for a HeaderLayout and is edited through the
                          // advanced editor. The QR parameter below lets the user pick several of
                          // the five ids.
                          Name = UserSignatureLayout,
                          IsLock = true,
                          Value = "",
                          Action = ActionId.AdvancedEditor
                    },
                    new Parameter()
                    {
                          Name = SignatureQr,
                          IsLock = true,
                          Value = "",
                          Values = new List<string>(new[]
                         {
                             QrSample + "|UserSignatureQrSample",
                             QrAnalysisDate + "|UserSignatureQrAnalysisDate",
                             QrMethod + "|UserSignatureQrMethod",
                             QrReportDate + "|UserSignatureQrReportDate",
                             QrAnalyst + "|UserSignatureQrAnalyst",
                         }),
                          Action = ActionId.SelectSeveralItems
                     }
                 }
             };

            foreach (var p in result.Parameters)
            {
                p.Id = p.Name;
            }

            return result;
        }

        public static ReportSection GetReportSection(PluginData data, SettingsSection settingsSection)
        {
            var section = new ReportSection()
            {
                IsNewPdfPage = settingsSection.IsNewPage()
            };

            // The serialized layout is parsed into a HeaderLayout. A null result selects the
            // default signature line below.
            var layout = settingsSection.GetValue(UserSignatureLayout, "");
            var serializer = new JavaScriptSerializer();
            var property = serializer.Deserialize<HeaderLayout>(layout);

            var userName = data.Package.Chromatogram.User;
             
            // The empty div with a top margin separates the signature from the content above it.
            string html = @"<div style=""margin-top:50px;"">&nbsp;</div>";

            // In both branches the analyst name comes from the chromatogram's User field.
            html += property == null ?
                "<div class=" + "\"header\"" + ">" + Resources.SampleInfoAnalyst + ": _______________ / " + userName + " /" + "</div>" :
                property.GetHtmlByHeaderLayout(data.Package.Chromatogram.User);

            // GetQrCode returns an empty string when no ids are chosen, so this appends nothing in
            // that case.
            html += GetQrCode(data, settingsSection); 
            section.Html = html;
            return section;
        }

        private static string GetQrCode(PluginData data, SettingsSection settingsSection)
        {
            var chromatogram = data.Package.Chromatogram;
           
            // Splitting on single spaces with RemoveEmptyEntries tolerates repeated or trailing
            // spaces. "Sample  Analyst " yields two ids.
            var idList = settingsSection.GetValue("UserSignatureQr", "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (idList.Length < 1)
            {
                return "";
            }
            for (var index = 0; index < idList.Length; index++)
            {
                string method;
                // Each entry is replaced in place. An unknown id falls through the default case
                // and is encoded as its literal text.
                switch (idList[index])
                {
                    case QrSample:
                        idList[index] = chromatogram.Sample.Name;
                        break;
                    case QrAnalysisDate:
                        // Produces a timestamp in the form "yyyy-MM-dd HH:mm:ss", then " #" and
                        // the chromatogram number, which together identify the run.
                        idList[index] = string.Format("{0:yyyy-MM-dd HH:mm:ss}", chromatogram.AnalyseDate) 
                            + " #" + chromatogram.Number; 
                        break;
                    case QrMethod:
                        // Strips the prefix from the parent path and keeps only the file name, so
                        // no directories appear in the code.
                        method = Welnovel.Analytic31.CommonClasses.Utils.UnPrefix(chromatogram.Parent);
                        idList[index] = IO.Path.GetFileName(method);
                        break;
                    case QrReportDate:
                        // Uses the time the report is generated, not the analysis time.
                        idList[index] = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                        break;
                    case QrAnalyst:
                        idList[index] = chromatogram.User; 
                        break;
                    default:
                        break;
                }
            }
             
            // The chosen values, one per line in the order selected, become a 100×100 QR image
            // encoded as base64.
            var base64 = ReportExt.GetQrCode(string.Join("\n", idList), 100, 100).Bitmap2Base64();
            // The same 100 is written as the img width and height, so the picture is shown at its
            // generated size, right-aligned.
            return string.Format(@"<p style=""margin-top:20px; text-align:right;""><img src=""data:image/png;base64,{0}"" width=""{1}"" height=""{2}""/></p>", base64, 100, 100);
        }

    }
}
