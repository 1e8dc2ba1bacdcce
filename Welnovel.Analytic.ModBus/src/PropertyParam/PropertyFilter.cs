/*
 * Decides which properties of a model object are turned into wrappers and which of those are
 * read-only. ClassWrapper asks Allow about each property descriptor and IsReadOnly about each leaf
 * wrapper it keeps; both match names against fixed lists case-insensitively.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam
{
  static class PropertyFilter
  {
    /// <summary>
    /// Names that are never wrapped, whatever their value.
    /// </summary>
    private static readonly String[] RejectList =
      {
        "IsMSD",
        "IsHaveMsd",
        "IsMethod",
        "IsIntegrable",
        "IsVisible",
        "IsEnabled",
        "IsCalcExecuted",
        "IsNeedMsdClear",
        "IsAverage",
        "IsActive",
        "IsShift",
        "IsLink",
        "IsNotNormalize",
        "XML",
        "Tag",
        "Vial",
        "ProcessIntegration",
        "ProcessIdentification",
        "ProcessCalibration",
        "Version",
        "DetectorType",
        "AdditionInfo",
        "NoiseAmperage",
        "DriftAmperage",
        "Provider",
        "ProcessQuantitation",
        "IsPermanent",
        "ResponseUnit",
        "Points",
        "Count",
        "OriginalStartTime",
        "OriginalFrequency",
        "OrdinalNumber",
        "GraduationLevels",
        "MSDScanIDs",
        "OriginalId",
        "Markers",
        "Color",
        "Id",
        "Processes",
        "Revision",
        "Owner",
        "AccesDateTime",
        "CopyRight",
        "InRecord",
        "LastCalcDateTime",
        "PeakCaption",
        "MSDIdentificationCount",
        "MsdIdentifications",
        "UserInfo.Column",
        "MSDSettings",
        "CahceIsOld",
        "GraphMaxX",
        "GraphMaxY",
        "GraphMinX",
        "GraphMinY",
        "ViewState",
        "InstrumentInfoXml",
        "InstrumentXml"
      };

    /// <summary>
    /// Names whose wrappers ignore writes. Provider is in both lists; since Allow drops it first,
    /// its read-only entry is never reached through ClassWrapper.
    /// </summary>
    private static readonly String[] ReadonlyList =
      {
        "Number",
        "AnalyseDate",
        "Parent",
        "Provider"
      };

    /// <summary>
    /// The property's value is read here, so every candidate's getter runs during filtering. Extras
    /// values and double arrays are excluded by type, so a double sequence reaches
    /// OtherEnumerableWrapper only when it is not an array.
    /// </summary>
    public static bool Allow(PropertyDescriptor property, object propertyOwner)
    {
      // Properties marked Browsable(false) are excluded; unmarked properties and Browsable(true)
      // properties pass.
      if (property.Attributes.OfType<Attribute>()
                  .Any(a => a is BrowsableAttribute && !((BrowsableAttribute)a).Browsable)) return false;

      var value = property.GetValue(propertyOwner);

      if (value is Extras) return false;
      if (value is double[]) return false;
      return !RejectList.Any(item => string.Equals(property.Name, item, StringComparison.InvariantCultureIgnoreCase));
    }

    public static bool IsReadOnly(PropertyDescriptor property)
    {
      return ReadonlyList.Any(item => string.Equals(property.Name, item, StringComparison.InvariantCultureIgnoreCase));
    }
  }
}
