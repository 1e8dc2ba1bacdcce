/*
 * Copies the instrument description between the native textual and binary modes and the model
 * chromatogram, in both directions. The textual form swaps NUL characters with a marker string
 * each way, while the binary mode's text passes through unchanged as InstrumentXml.
 */
using System.Xml.Serialization;
using System.IO.Compression;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;
using System;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    class Analytic3Instrument : InstrumentBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            // parentResult must be a model Chromatogram; any other object makes this cast throw,
            // and nothing here catches it.
            Chromatogram.Model.Chromatogram modelChromatogram = (Chromatogram.Model.Chromatogram)parentResult;
            // The marker string stands in for NUL characters in the native text and is swapped
            // back here.
            modelChromatogram.Instrument = (TextualMode.Text == null) ? null : TextualMode.Text.Replace("SEPARATOR-CFE146EF-E07E-4B96-936F-931BFA31E1F3", "\0");
            modelChromatogram.InstrumentXml = BinaryMode.Text;
            return modelChromatogram;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            Chromatogram.Model.Chromatogram modelChromatogram = (Chromatogram.Model.Chromatogram)parentResult;
            // Null instrument text stays null instead of going through Replace.
            TextualMode.Text = (modelChromatogram.Instrument == null) ? null : modelChromatogram.Instrument.Replace("\0", "SEPARATOR-CFE146EF-E07E-4B96-936F-931BFA31E1F3");
            BinaryMode.Text = modelChromatogram.InstrumentXml;
            return modelChromatogram;
        }

        /// <summary>
        /// Same id string that Analytic3ComponentSpecific.GetId returns.
        /// </summary>
        public override string GetSpecificId()
        {
            return "Analytic 3.x";
        }
    }
}
