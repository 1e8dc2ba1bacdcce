/*
 * Moves processing settings between the converter's text fields and the chromatogram model. When
 * ProcessList holds text, SelfToNative deserializes it as XML and replaces the chromatogram's
 * process collection with it. When ProcessList is empty but Processes has text, it parses
 * Calc.Text and maps the quantitation, integration and identification settings onto the
 * chromatogram. SelfFromNative serializes only the process collection back into ProcessList, which
 * SelfToNative can later read back whole.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Utils;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3Processing : ProcessingBase
    {
        /// <summary>
        /// Returns parentResult as is when it is not a Chromatogram. Any exception is logged and
        /// also ends in returning parentResult, so changes already made to that object are kept.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                Chromatogram.Model.Chromatogram chromatogram = parentResult as Chromatogram.Model.Chromatogram;
                if (chromatogram == null)
                {
                    return parentResult;
                }

                if (string.IsNullOrEmpty(ProcessList.Text))
                {
                    //Если список обработок пуст
                    if (string.IsNullOrEmpty(Processes.Text))
                    {
                        //Если вывод внутренних обработок пуст - заканчиваем
                        return chromatogram;
                    }

                    // The parsed process info feeds all three wrappers below.
                    var processInfo = ProcessesParser.GetProcesses(XElement.Parse(Calc.Text));

                    ProcessEngine.Instance.Prepare(chromatogram.Processes, false);



                    var qp = new QuantitationProcessWrapper(processInfo);

                    //config quantitation

                    switch (qp.Method)
                    {
                            // ABS and AREA share one case and both select an external standard. A
                            // method not listed reaches the default, and its exception is caught
                            // below.
                            case ProcessesCalculationMethod.ABS:
                            case ProcessesCalculationMethod.AREA:
                            chromatogram.ProcessCalibration.Type = CalibrationType.ExternalStandard;
                            break;
                            case ProcessesCalculationMethod.INTERNAL_STANDART:
                            chromatogram.ProcessCalibration.Type = CalibrationType.InternalStandard;
                            break;
                            case ProcessesCalculationMethod.BKP:
                            chromatogram.ProcessCalibration.Type = CalibrationType.Normalization;
                            break;
                            // Both zero methods normalize and set Unknowns here, but that value
                            // survives only for HEIGHT_ZERO when qp.All holds.
                            case ProcessesCalculationMethod.PRESS_ZERO:
                            chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.Area;
                            chromatogram.ProcessCalibration.Type = CalibrationType.Normalization;
                            break;
                            case ProcessesCalculationMethod.HEIGHT_ZERO:
                            chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.Height;
                            chromatogram.ProcessCalibration.Type = CalibrationType.Normalization;
                            break;
                            default:
                            throw new ArgumentOutOfRangeException();
                    }
                    //unknowns: with all peaks the zero-height method keeps its height response, others take area
                    if (!qp.All || qp.Method != ProcessesCalculationMethod.HEIGHT_ZERO)
                        chromatogram.ProcessQuantitation.Unknowns = qp.All ? DefaultResponse.Area : DefaultResponse.None;
                    chromatogram.ProcessQuantitation.Norm = qp.Norm;

                    //integration
                    var ip = new IntegrationProcessWrapper(processInfo);

                    chromatogram.ProcessIntegration.Base = ip.Base;
                    chromatogram.ProcessIntegration.MinHeight = ip.MinHeight;
                    chromatogram.ProcessIntegration.Width1 = ip.Width1;
                    chromatogram.ProcessIntegration.Width2 = ip.Width2;


                    //identification
                    var p = new IdentificationProcessWrapper(processInfo);

                    // The wrapper values are cast to IdentificationWindow, one window for Usual
                    // and one for Reper.
                    chromatogram.ProcessIdentification.Usual = (IdentificationWindow) p.Usual;
                    chromatogram.ProcessIdentification.Reper = (IdentificationWindow)p.Reper;
                }
                else
                {
                    //Если список обработок не пуст - разбираем его и заполняем список обработок
                    using (var stream = new MemoryStream())
                    {
                        // The writer is flushed and the stream rewound before deserializing.
                        // Without Flush the text could still sit in the writer's buffer, and
                        // without the rewind reading would start at the end.
                        var sw = new StreamWriter(stream);
                        sw.Write(ProcessList.Text);
                        sw.Flush();
                        stream.Position = 0;

                        var processes4 = Serializer.DeserializeFromXml<Chromatogram.Model.Processes>(stream,false);
                        // The collection is cleared and refilled rather than replaced, so the
                        // chromatogram keeps the same Processes instance.
                        chromatogram.Processes.Clear();
                        foreach (var process in processes4)
                        {
                            chromatogram.Processes.Add(process);
                        }



                    }
                }

                return chromatogram;
            }
            catch (Exception exception)
            {
                EventsLogger.Current.ErrorMessage(this,exception,"{235E1640-E6DB-4668-B29A-38A7EC03DD19}");
                return parentResult;
            }
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            // Unlike SelfToNative, this is a direct cast, so a parentResult that is not a
            // Chromatogram throws here and nothing in this method catches it.
            var chromatogram = (Chromatogram.Model.Chromatogram)parentResult;

            using (var stream = new MemoryStream())
            {
                Serializer.SerializeToXml(chromatogram.Processes, stream);
                // The stream is rewound after writing so ReadToEnd returns the whole XML.
                stream.Position = 0;
                var sl = new StreamReader(stream);
                ProcessList.Text = sl.ReadToEnd();
            }

            return chromatogram;
        }
    }
}
