/*
 * Turns a report into a PDF file. СreatePdf first hands a report.html saved on disk to an external
 * wkhtmltopdf executable. Only when that tool or file is missing does it patch the given HTML
 * string and run it through an iTextSharp XMLWorker pipeline that uses the custom IMG and TD
 * processors. That path then reopens the finished file to stamp page numbers.
 * GetPdfPageWidthWithoutMargins is a separate helper for the usable page width.
 */
using System;
using MessageBox = System.Windows.MessageBox;
using Welnovel.Chromatogram.Manager;
using System.Diagnostics;
using Welnovel.Analytic31.CommonClasses;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml;
using iTextSharp.tool.xml.html;
using iTextSharp.tool.xml.parser;
using iTextSharp.tool.xml.pipeline.css;
using iTextSharp.tool.xml.pipeline.end;
using iTextSharp.tool.xml.pipeline.html;
using System.IO;
using System.Text;
using System.Threading;

namespace Welnovel.ReportHelper
{
	public class Html2PdfConverter
	{
		/// <summary>
		/// Создать pdf файл из строки формата html
		/// </summary>
		/// <param name="html">Тело файла pdf</param>
		/// <param name="settings">Параметры</param>
		/// <param name="isCombine">Объединенный отчет?</param>
		public static void СreatePdf(string html, OutputFileSettings settings, bool isCombine = false) {
			// When wkhtmltopdf renders the report, the html string, the page numbering and the
			// error dialog below are all bypassed.
			if (TryRenderInWk(settings, isCombine)) {
				return;
			}
			
			var pathFile = settings.PathTarget;
			var pathDir = Path.GetDirectoryName(pathFile) ?? "";
			try {
				const string GENERAL_PADDING = "td{padding: 4px 2px 0 2px;}"
					+ "th{padding: 4px 2px 0 2px;}"
					+ "h2{margin-bottom: 12px;}"
					+ "hr.bb{margin-top: 2px;}";
				// The padding rules are inserted before every closing style tag. The inline
				// width:auto is removed from noborder tables.
				html = html.Replace("</style>", GENERAL_PADDING+"</style>").Replace("<table class=\"noborder\" style=\"width:auto;\">", "<table class=\"noborder\">");

				// информация о владельце файла и указание место сохранения файла [Path.GetDirectoryName(pathFile)]
				using (SecureUser.TryImpersonate()){
					#region create PDF
					if (!Directory.Exists(pathDir)) {
						Directory.CreateDirectory(pathDir);
					}
					// Landscape pages are A4 rotated. Margins are passed in the order left, right,
					// top, bottom.
					using (var document = new Document( // Альбомная ориентация страниц или портретная
						                  settings.IsPortrait ? PageSize.A4 : PageSize.A4.Rotate(), // поля страницы
						                  settings.Margins.Left, // левый отступ
						                  settings.Margins.Right, // правый отступ
						                  settings.Margins.Top, // отступ сверху
						                  settings.Margins.Bottom))// отступ снизу
					{
						// FileMode.Create overwrites an existing report. The document must be
						// closed before SetPageNumbers reopens this file.
						var writer = PdfWriter.GetInstance(document, new FileStream(pathFile, FileMode.Create));
						document.Open();
						
						string newFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "ARIALUNI.TTF");
						// If the system font folder has ARIALUNI.TTF, it is registered for use.
						// Otherwise, under a Chinese culture, a red warning paragraph is added
						// before the body closes.
						if (File.Exists(newFile)) {
							FontFactory.Register(newFile);
						} else if (Thread.CurrentThread.CurrentCulture.Name.Contains("zh")){
							html = html.Replace("</body>", "<p style=\"color:red;\">There is no necessary font ARIAL UNICODE MS</p></body>");
						}
						
						// Only the exact text "width: <PageWidth>px;" is replaced, so the content
						// stretches to the PDF page width.
						html = html.Replace("width: " + settings.PageWidth + "px;", "width: 100%;");
						
						//For customize see this link : https://groups.google.com/forum/?fromgroups=#!topic/itextpdfcsharp/s5PrU8eJ-Qk
						var hpf = (DefaultTagProcessorFactory)Tags.GetHtmlTagProcessorFactory();
			            // IMG is swapped for the processor that decodes data:image URIs. TD gets
			            // the processor that adds dotted borders.
			            hpf.RemoveProcessor(HTML.Tag.IMG); // remove the default processor
						hpf.AddProcessor(HTML.Tag.IMG, new CustomImageTagProcessor());
						hpf.AddProcessor(HTML.Tag.TD, new TableDataProcessor());
						
						var cssResolver = XMLWorkerHelper.GetInstance().GetDefaultCssResolver(true);
						
						var encoding = Encoding.UTF8;
						var htmlContext = new HtmlPipelineContext(new CssAppliersImpl(new XMLWorkerFontProvider()));
						htmlContext.SetAcceptUnknown(true).AutoBookmark(true).SetTagFactory(hpf);
						var htmlPipeline = new HtmlPipeline(htmlContext, new PdfWriterPipeline(document, writer));
						// Data flows from CSS resolution, to HTML tag processing, to elements
						// written into the document.
						var pipeline = new CssResolverPipeline(cssResolver, htmlPipeline);
						
						var worker = new XMLWorker(pipeline, true);
						var xmlParser = new XMLParser(true, worker, encoding);
						xmlParser.Parse(new StringReader(html));
						worker.Close();
					    document.Close();
					}
				
					// This runs after the using block has closed the document, so the file is
					// complete. The bottom margin decides how high the numbers sit.
					SetPageNumbers(pathFile, settings.Margins.Bottom);
					#endregion
				}
				// открыть созданный файл с отчетом
				if (settings.IsNeedOpen) {
					// Starting the file path opens it with the viewer associated with PDF files.
					Process.Start(pathFile);
				}
			} catch (Exception ex) {
				// The error is shown and logged with its stack trace. It is then rethrown as a new
				// exception carrying the original message and the original's inner exception.
				MessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
				StaticLog.LogError(ex.Message + "\n" + ex.StackTrace);
				throw new Exception(ex.Message, ex.InnerException);
			}
		}
		
		
		/// <summary>
		/// Создание отчета с использованием wkhtmltopdf
		/// </summary>
		private static bool TryRenderInWk(OutputFileSettings settings, bool isCombine) {
			var programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			var initialDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			var wkhtmltopdf = Path.Combine(initialDir, @"Welnovel\Browser\utils\wkhtmltopdf.exe");
			if (!File.Exists(wkhtmltopdf)) return false;
			// Combined reports are read from the SpecialCalcs folder and others from the Report
			// folder, both under the common application data folder.
			var htmlFile = isCombine ? Path.Combine(programData, @"Welnovel\Analytic31\SpecialCalcs\report.html") : Path.Combine(programData, @"Welnovel\Analytic31\Report\report.html");
			if (!File.Exists(htmlFile)) return false;
			var pdfFile = settings.PathTarget;
			var orientation = settings.IsPortrait ? "--orientation Portrait" : "--orientation Landscape";
			// Each margin is divided by 2.8 before being passed. For example, 42 becomes
			// "--margin-left 15", which wkhtmltopdf reads in millimetres.
			var marginLeft = string.Format("--margin-left {0}", settings.Margins.Left/2.8);
			var marginTop = string.Format("--margin-top {0}", settings.Margins.Top/2.8);
			var marginRight = string.Format("--margin-right {0}", settings.Margins.Right/2.8);
			var marginBottom = string.Format("--margin-bottom {0}", settings.Margins.Bottom/2.8);
			var process = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = wkhtmltopdf,
					Arguments = orientation + " " + marginLeft + " " + marginTop + " " + marginRight + " " + marginBottom + " \"" + htmlFile + "\" \"" + pdfFile + "\"",
					UseShellExecute = false,
					CreateNoWindow = true
				}
			};
			process.Start();
			// Blocks until the tool exits.
			process.WaitForExit();
			// The PDF is opened whenever it exists, whatever settings.IsNeedOpen says.
			if (File.Exists(pdfFile)) {
				Process.Start(pdfFile);
			}
			// Returns true once the tool has run, whether or not a PDF was produced.
			return true;
		}
		
		
		/// <summary>
		/// Вычислить ширину области страницы (за вычетом полей)
		/// </summary>
		/// <param name="margins">поля</param>
		/// <param name="isPortrait">Портретная ориентация страницы?</param>
		public static double GetPdfPageWidthWithoutMargins(string margins, bool isPortrait = true) {
			// A4 width is 21 cm in portrait and 29.7 cm in landscape. Both it and the margins are
			// converted at 96 dpi, so the units match.
			var pageWidth = ReportExt.ConvertCm2Px(isPortrait?21.0:29.7, 96);
			var pageMargins = new PageMargins(margins, 96);
			return pageWidth - pageMargins.Left - pageMargins.Right;
		}
		
		
		/// <summary>
		/// Проставить номера страниц в созданном pdf файле
		/// </summary>
		private static void SetPageNumbers(string path, int bottomMargin) {
			try {
				// For example, "out.pdf" becomes "outtemp.pdf". The copy is read while the
				// original path is overwritten with the stamped result.
				var pathTemp = path.Replace(".pdf", "temp.pdf");
				File.Copy(path, pathTemp, true);
				const int fontSize = 10;
				var baseFont = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);
				// Integer division gives the text baseline height. For example, a bottom margin of
				// 42 gives 21 − 5 = 16 units above the page bottom.
				var heightMargin = bottomMargin / 2 - fontSize / 2;
				
				using (var pdfReader = new PdfReader(pathTemp)) {
					using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
						using (var pdfStamper = new PdfStamper(pdfReader, fileStream)) {
							for (var i = 1; i <= pdfReader.NumberOfPages; i++) {
								var over = pdfStamper.GetOverContent(i);
								var pageSize = over.PdfDocument.PageSize;
								// Text has the form "page/total", for example "3/7", centred
								// horizontally.
								var pageText = string.Format("{0}/{1}", i, pdfReader.NumberOfPages);
								over.BeginText();
								over.SetFontAndSize(baseFont, fontSize);
								// Centered text 
								over.ShowTextAligned(Element.ALIGN_CENTER, pageText, pageSize.Width / 2, heightMargin, 0);
								over.EndText();
							}
						}
					}
				}
				// The temporary copy is deleted only when stamping succeeds.
				File.Delete(pathTemp);
			} catch (Exception ex) {
				throw new Exception(ex.Message);
			}
		}
	}
}
