/*
 * Decides which descriptor properties become tree nodes and which of those are read-only. Both
 * checks compare the property name case-insensitively with a fixed list. Allow also rejects
 * properties that are marked not browsable and properties whose current value is extras or a
 * double array.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    internal static class PropertyFilter
    {
        /// <summary>
        /// Each entry must equal the whole property name, ignoring case; partial matches do not
        /// count.
        /// </summary>
        private static readonly string[] RejectList = new[]{ "IsMSD","IsHaveMsd","IsMethod","IsIntegrable","IsVisible","IsEnabled","IsCalcExecuted",
                                                     "IsNeedMsdClear","IsAverage","IsActive","IsShift","IsLink","IsNotNormalize",
                                                     "XML","Tag","Vial","ProcessIntegration","ProcessIdentification","ProcessCalibration","Version",
                                                    "DetectorType", "AdditionInfo", "NoiseAmperage", "DriftAmperage","Provider","ProcessQuantitation",
                                                    "IsPermanent","ResponseUnit","Points","Count","OriginalStartTime","OriginalFrequency","OrdinalNumber",
                                                    "GraduationLevels","MSDScanIDs","OriginalId","Markers","Color","Id","Processes","Revision","Owner",
                                                    "AccesDateTime","CopyRight","InRecord","LastCalcDateTime","PeakCaption","MSDIdentificationCount","MsdIdentifications",
                                                    "UserInfo.Column","MSDSettings","CahceIsOld","GraphMaxX","GraphMaxY","GraphMinX","GraphMinY",
                                                    "ViewState","InstrumentInfoXml","InstrumentXml"};

        public static bool Allow(PropertyDescriptor property, object propertyOwner)
        {
            // Any property with a Browsable attribute whose flag is false is rejected. Only
            // properties without it, or marked browsable, pass.
            if (
                property.Attributes.OfType<Attribute>().Any(
                    a => a is BrowsableAttribute && !((BrowsableAttribute) a).Browsable)) return false;
            // This calls the property getter, so an exception from the getter reaches the caller
            // building the tree.
            var value = property.GetValue(propertyOwner);
            // Only values of the Extras type are dropped here. Other IExtras values still pass and
            // become class nodes in WrapperFactory.
            if (value is Extras) return false;
            // Arrays of doubles are removed here. Other double sequences pass and become sequence
            // nodes.
            if (value is double[])return false;
          
            return !RejectList.Any(item => string.Equals(property.Name, item, StringComparison.InvariantCultureIgnoreCase));
        }

        private static readonly string[] ReadonlyList = new[]{ "Number","AnalyseDate","Parent","Provider"};

        public static bool IsReadOnly(PropertyDescriptor property)
        {
            // Used only after Allow has passed, so only names that get through Allow can be marked
            // read-only here.
            return ReadonlyList.Any(item => string.Equals(property.Name, item, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
