/*
 * Renders the spectrum images for the MS library search result into the report. Default defines
 * the settings: whether to include candidate spectra, and the image height in centimetres.
 * GetReportSection turns that height into pixels, uses the PDF page width, and passes both to
 * GetSubSection. GetSubSection renders each measured spectrum and, optionally, the spectra of up
 * to two candidates. Rendering is done through the WPF application dispatcher, and each image is
 * stored as Base64.
 */
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.ViewModel;
using Welnovel.Analytic31.ViewModel.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Drawing;
using System.Windows;

namespace Welnovel.Chromatogram.Report2.Sections
{
    public class MsSearchSpectrum
    {
        public const string Id = "MsSearchSpectrum";
        private const string MsSearchSpectrumCandidates = "MsSearchSpectrumCandidates";
        /// <summary>
        /// The height is stored under the parameter name "ChromatogramChartHeight", with a default
        /// of 5.0 cm.
        /// </summary>
        const string MsSearchSpectrumHeight = "ChromatogramChartHeight";
        
        public static int Version { get; set; }

        // Default parameters
        public static SettingsSection Default()
        {
            Version = 1;
            
            var section = new SettingsSection
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = false,
                Parameters = new ObservableCollection<Parameter>()
                {
                   	new Parameter() { Name = "CommonNewPdfPage", IsMovable = false, Value = false},
					new Parameter() { Name = "CommonHideHeader", IsMovable = false, Value = false},
                   	new Parameter() { Name = MsSearchSpectrumCandidates, IsMovable = false, Value = false},
					new Parameter() { Name = MsSearchSpectrumHeight, Value = 5.0 },
                }
            };

            foreach (var p in section.Parameters)
                p.Id = p.Name;

            return section;
        }

        public static ReportSection GetReportSection(PluginData data, SettingsSection section)
        {
            var width = Report.PdfPageWidth;
            // The height in centimetres is converted to pixels at 96 dpi, and the same default of
            // 5.0 is used if the setting is absent.
            var height = Process.ReportHelper.ConvertCm2Px(section.GetValue<double>(MsSearchSpectrumHeight, 5.0), 96);
            var subSection = new ReportSection
            {
                Name = section.GetName(),
                IsNewPdfPage = section.IsNewPage(),
                SubSections = new List<ReportSubSection>()
            };

            // Missing search data gives a section holding only the placeholder message.
            if (data.ObjectTables == null || data.ObjectTables.Count < 1 || data.ObjectTables["Analytic31MSD"] == null)
            {
                subSection.AddSubSection(GetSubSectionHolder());
                return subSection;
            }

            var msdResult = data.ObjectTables["Analytic31MSD"] as ReportMSDSearchResult;
            // A result of another type leaves the section without subsections.
            if (msdResult == null)
            {
                return subSection;
            }

            subSection.AddSubSection(GetSubSection(msdResult, section, width, height));
            return subSection;
        }

        static ReportSubSection GetSubSection(ReportMSDSearchResult msdResult, SettingsSection settingsSection, double width, double height)
        {
            var reportSubSection = new ReportSubSection
            {
                Style = TableStyle.SimpleAlternateRow, 
                Messages = new Cells()
            };
            
            var parameters = settingsSection.Parameters.Where(p => p.IsActive).ToList();
            var chromatogramCandidates = Process.ReportHelper.GetValue(settingsSection, MsSearchSpectrumCandidates, false);

            var reportTriangles = msdResult.Triangles;
            // A null spectrum list returns an empty subsection, with no images or messages.
            if (reportTriangles == null)
                return reportSubSection;
            var images = new List<ReportImage>();

            Bitmap bitmap = null;
            var iteration = 0;
            foreach (ReportTriangle triangle in reportTriangles)
            {
                // In preview, the check comes before the counter is increased, so the first three
                // spectra are rendered. The fourth adds an informational message and returns the
                // images collected so far.
                if (Report.IsPreview && iteration > 2)
                {
                    reportSubSection.Messages.AddCell(Welnovel.Chromatogram.Report2.Properties.Resources.MsSearchSpectrumPreviewInfo, CellStyle.Italic8);
                    reportSubSection.Images = images;
                    return reportSubSection;
                }

                iteration++;

                // Render runs on the dispatcher's thread through a synchronous Invoke, and it only
                // runs when a WPF Application with a dispatcher exists.
                if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { bitmap = triangle.TriangleSpectr.Render((int)width, (int)height); }), new object[0]);
                
                if (bitmap != null)
                {
                    // Each image is encoded to Base64 at the requested size and then disposed,
                    // because only the encoded string is kept.
                    images.Add(new ReportImage { Base64 = bitmap.Bitmap2Base64(), Width = width, Height = height });
                    bitmap.Dispose();

					// Candidate spectra are added only when the measured spectrum produced a
					// bitmap and the candidates option is on. They follow their spectrum in the
					// image list.
					if(chromatogramCandidates)
					{
						var counter = 0;
						// show two candidate spectras
						foreach (ReportNISTComponent component in triangle.Components)
						{
							// Once two candidates have been rendered, the remaining components are
							// skipped without rendering, so a spectrum has at most three images.
							if(counter > 1) continue;

							if(System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
								System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { bitmap = component.Spectr.Render((int)width, (int)height);}), new object[0]);
							
							if(bitmap != null)
							{
								images.Add(new ReportImage { Base64 = bitmap.Bitmap2Base64(), Width = width, Height = height });
								bitmap.Dispose();
								// The counter rises only after a bitmap has been added, so a
								// candidate that fails to render does not use up one of the two
								// places.
								counter ++;
							}
						}
					}
                }
            }
            
            reportSubSection.Images = images;

            return reportSubSection;
        }

        /// <summary>
        /// Builds the placeholder used when there is no search data. It shows the same resource
        /// text as the search-result table's placeholder.
        /// </summary>
        static ReportSubSection GetSubSectionHolder()
        {
            var subSection = new ReportSubSection();

            subSection.Messages = new Cells
            {
                new Cell(Welnovel.Chromatogram.Report2.Properties.Resources.MsSearchResultHolder, CellStyle.Italic8)
            };
 
            return subSection;
        }
    }
}
