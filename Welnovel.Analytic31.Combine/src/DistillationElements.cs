/*
 * Holds the data types of a distillation calculation over chromatogram peaks: packages of channels
 * to process, per-peak records (DistPeak) built either from a chromatogram peak or from an
 * averaged peak wrapper, and the slices (DistSlice) a peak is split into, each carrying time,
 * temperature, calibration coefficient, area and concentration. Package and standard results
 * gather those peaks together with norm and residue values, and PeakSliceInfo flattens a peak's
 * slices into report rows. A family of DistillationException types reports setup and data errors,
 * one of which formats a table of peaks whose boiling temperatures are out of order.
 * SortCTFComparer orders components and fractions by a category weight chosen per sorting mode,
 * then by temperature.
 */
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;

namespace Welnovel.Analytic31.Combine.Calculations
{
/// <summary>
/// Value applies over the time span from BeginTime to EndTime; being a struct, a copy is made on
/// every assignment.
/// </summary>
public struct DistillationQfCoefficient
{
public double BeginTime { get; set; }
public double EndTime   { get; set; }
public double Value     { get; set; }
}

public class DistillationCommonResult
{
public DistillationCommonResult(ICollection<DistillationPackageResult> distillationBaseResults)
{
DistillationBaseResults = distillationBaseResults;
}

public ICollection<DistillationPackageResult> DistillationBaseResults { get; }

public IEnumerable<string> PackageIds
{
// Evaluated anew on each enumeration, so it reflects the collection's current contents and yields
// one id per result, duplicates included.
get { return DistillationBaseResults.Select(dr => dr.PackageId); }
}
}

public class DistillationException : Exception
{
public DistillationException(string message)
: base(message)
{ }

/// <summary>
/// Lets subclasses that supply their own Message, such as the non-monotonic one, be built without
/// passing a base message.
/// </summary>
protected DistillationException()
{ }
}

public sealed class DistillationNonMonotonicTemperatureException : DistillationException
{
public class NonMonotonicTemperaturePeakInfo
{
public string Name        { get; set; }
public double Time        { get; set; }
public double Temperature { get; set; }

/// <summary>
/// A null name falls back to the peak's own name; Time is read from the apex point, so peak.Points
/// must not be null.
/// </summary>
public NonMonotonicTemperaturePeakInfo(DistPeak peak, string name = null)
{
Name        = name ?? peak.Name;
Time        = peak.Points.Top.Time;
Temperature = peak.BoilingTemperature;
}

/// <summary>
/// A null peak converts to null, so callers can pass an absent neighbour, such as a missing next
/// peak, straight into the exception constructor.
/// </summary>
public static implicit operator NonMonotonicTemperaturePeakInfo( DistPeak peak)
{
return peak != null ? new NonMonotonicTemperaturePeakInfo(peak): null;
}
}

/// <summary>
/// The infos are kept in Exception.Data under one key rather than in fields; the array has two
/// entries when next is null and three otherwise, with curr always at index 1, which GetMessage
/// relies on.
/// </summary>
public DistillationNonMonotonicTemperatureException(NonMonotonicTemperaturePeakInfo prev, NonMonotonicTemperaturePeakInfo curr, NonMonotonicTemperaturePeakInfo next)
{
const string DataKey = "NonMonotonicTemperaturePeakInfo";
if (next == null)
{
Data.Add(DataKey, new[] { prev, curr });
}
else
{
Data.Add(DataKey, new[] { prev, curr, next });
}
}

public override string Message
{
get { return GetMessage(); }
}

private string GetMessage()
{
NonMonotonicTemperaturePeakInfo[] infos = Infos;
// nL is the longest name length, with null infos or names counting as 0; it is passed negated into
// the row format, so the row template is built from the data before any row is written.
int nL = infos.Max(t => t?.Name?.Length ?? 0);

string tplRow = string.Format(Resources.DistillationErrorTemperaturesNoMonotonicRowFormat, -nL) + '\n';

System.Text.StringBuilder sb = new System.Text.StringBuilder();
// The heading names the middle entry, curr; each non-null info then adds one row with its time,
// name and temperature.
sb.AppendFormat(Resources.DistillationErrorTemperaturesNoMonotonic + '\n', infos[1].Name);
foreach (var info in infos)
if (info!=null)
    sb.AppendFormat(tplRow, info.Time, info.Name, info.Temperature);

return sb.ToString();
}

public NonMonotonicTemperaturePeakInfo[] Infos
{
// Reads back the array stored by the constructor, which always adds this key.
get { return ((NonMonotonicTemperaturePeakInfo[])Data["NonMonotonicTemperaturePeakInfo"]); }
}
}

public class DistillationNormDetectorNotFoundException : DistillationException
{
public DistillationNormDetectorNotFoundException()
: base(Resources.DistillationErrorNoDetectorNorm)
{ }
}

public class DistillationSimDisNotFoundException : DistillationException
{
public DistillationSimDisNotFoundException()
: base(Resources.DistillationErrorCheckSimDisMarkup)
{ }
}

public class DistillationComponentNotFoundException : DistillationException
{
public DistillationComponentNotFoundException(string componentName)
: base(string.Format(Resources.DistillationErrorComponentNotFound, componentName))
{ }
}

public class DistillationComponentBoilingTemperatureNotSetException : DistillationException
{
public DistillationComponentBoilingTemperatureNotSetException(string componentName)
: base(string.Format(Resources.DistillationErrorComponentBoilingTemperatureNotSet, componentName))
{ }
}

public class DistillationSetException : DistillationException
{
public IEnumerable<string> Messages { get; }

public DistillationSetException(IEnumerable<string> messages)
{
// The messages are copied into a new list, so later changes to the source sequence do not alter
// Message; a null sequence throws here.
Messages = new List<string>(messages);
}

public override string Message
{
// Messages are joined with Environment.NewLine; an empty list gives an empty string.
get { return string.Join(Environment.NewLine, Messages); }
}
}

public class DistillationPackage
{
/// <summary>
/// When channels is null the normalization channel becomes the only channel. After the chained
/// constructor runs, the mass is set to the sample volume of the owning chromatogram, or 0 when no
/// chromatogram owner is found.
/// </summary>
public DistillationPackage(string packageId, DistillationChannel normalizationChannel, IEnumerable<DistillationChannel> channels = null)
: this(packageId, normalizationChannel.Channel.Name, channels ?? new[] { normalizationChannel })
{
NormChannelMass = normalizationChannel.Channel.FindOwner<Welnovel.Chromatogram.Model.Chromatogram>()?.Sample.Volume.Value ?? 0d;
}

public string ChannelCompositionId { get; set; } = "";

public string ChannelsNameForHydrocarbonComposition { get; set; } = "";

public string StandardName { get; set; } = "";

/// <summary>
/// Uid is a fresh GUID prefixed with '#', so two packages with equal ids still differ.
/// NormalizationChannel is the first channel flagged IsNormalization, or null when none is,
/// regardless of normalizationChannelId. The channel sequence is enumerated once into a list.
/// </summary>
public DistillationPackage(string packageId, string normalizationChannelId, IEnumerable<DistillationChannel> channels)
{
Uid                  = '#' + Guid.NewGuid().ToString();
PackageId            = packageId;
NormalizationChannelId = normalizationChannelId;
var channelsList     = channels.ToList();
NormalizationChannel = channelsList.FirstOrDefault(chn => chn.IsNormalization);
Channels             = channelsList.AsReadOnly();
}

public ReadOnlyCollection<DistillationChannel> Channels { get; }

public DistillationChannel NormalizationChannel { get; private set; }

public string Uid                    { get; }
public string PackageId               { get; }
public string NormalizationChannelId { get; }

public double Residue { get; set; }

public double Undetected { get; set; }

public double NormChannelMass { get; set; }

public bool IsSulfurComposition { get; set; }

public bool IsHydrocarbonComposition
{
// True only when a hydrocarbon-composition channel name is set and the package is not a sulfur
// composition.
get { return !string.IsNullOrEmpty(ChannelsNameForHydrocarbonComposition) && !IsSulfurComposition; }
}

public bool StandardIsParaffin { get; set; }
}

public class DistParaffinGroup : DistGroup
{
/// <summary>
/// The group name is built from the carbon number through MakeNameByCn with false; chromUid goes
/// through unchanged to DistGroup.
/// </summary>
public DistParaffinGroup(int cn, bool isTail, string chromUid)
: base(DistillationCommonFunctions.MakeNameByCn(cn, false), chromUid)
{
Cn     = cn;
IsTail = isTail;
}

public int Cn { get; }

public bool IsTail { get; }
}

[System.Diagnostics.DebuggerDisplay("N={Name}, P={IsParaffin}, A={IsAbsolute}, C={Concentration}")]
public class DistPeak : IOwned
{
/// <summary>
/// Compared with peak.Strings.Value0 to set IsParaffin.
/// </summary>
private const string ParaffinMark = "par";

/// <summary>
/// Builds the record from a chromatogram peak. A null component sets ComponentName to null and
/// BoilingTemperature and Mr to NaN, then returns early, leaving every other component field at its
/// default.
/// </summary>
public DistPeak(DistComponent component, Peak peak, string channelName, bool onNormChannel, bool onChannelForHydrocarbonComposition, bool isNeedCorrectionConc, bool isUseNameAsGroup)
{
Owner = peak;
Area = peak.Calculation.Area;
// The concentration is held in a local so that the undetected-peak fallback and the formula
// correction below can replace it before it is stored; only its value is kept.
var conc         = new DeltaValue
{
Value    = peak.Calculation.Concentration.Value,
Delta    = peak.Calculation.Concentration.Delta
};

if (peak.Identification == PeakIdentification.Undetected && NumericExtension.IsZero(conc.Value))
conc = peak.Concentration;

double correctingConc;
// The formula correction applies only to absolute components with a formula result, and only a
// non-negative result replaces the calculated concentration.
if (isNeedCorrectionConc && component != null && component.IsAbsolute && component.HasFormulaResult)
{
correctingConc = DistillationCommonFunctions.ValueByFormulaResult(peak, component.FormulaResult);
if (correctingConc >= 0) conc.Value = correctingConc;
}

ChannelName = channelName;
OnNormalizationChannel = onNormChannel;
OnChannelForHydrocarbonComposition = onChannelForHydrocarbonComposition;
FromOtherComposition = false;

Name = peak.Name;

string oGroup = peak.OriginalGroup?.ConvertCyrName();
OriginalGroup = oGroup;
CommonGroup = oGroup;
// When there is no original group and isUseNameAsGroup is set, the peak name becomes the common
// group.
if(string.IsNullOrEmpty(CommonGroup) & isUseNameAsGroup)
CommonGroup = Name;

Identification = peak.Identification;
Concentration = conc.Value;
IsOnlyForRibbonTemperatures = false;
IsUseForRibbonTemperatures  = false;
double temp = 0;
// Ribbon temperatures come only from permanent peaks without points on the normalization or
// hydrocarbon-composition channel whose Value4 and Value5 are both non-zero. The temperature is
// Value6 when positive, otherwise the retention time, otherwise 0; for example Value6 = 0 with
// retention 12.5 gives 12.5. A peak whose concentration is zero or negative is then used only for
// ribbon temperatures.
if (OnNormalizationChannel || OnChannelForHydrocarbonComposition)
{
if (peak.IsPermanent && peak.Points == null)
{
      if (NumericExtension.IsZero(peak.Doubles.Value4) == false && NumericExtension.IsZero(peak.Doubles.Value5) == false) 
      {
      temp = peak.Doubles.Value6 > 0 ? peak.Doubles.Value6 : peak.Retention?.Time.Value ?? 0;
      if (temp > 0)
      {
      IsUseForRibbonTemperatures = true;
      IsOnlyForRibbonTemperatures = Concentration <= 0;
      }
      }
}
}

// A ribbon peak gets synthetic points holding only a top, whose time is that temperature value and
// whose response is NaN; every other peak keeps the chromatogram points, which may be null.
Points = !IsUseForRibbonTemperatures ? peak.Points : new PeakPoints {Top = new TimeResponse {Time = temp, Response = double.NaN}};

K1 = CombineBase.GetCalibrationCoeff(peak.CalibrationFunc);

IsParaffin = peak.Strings.Value0 == ParaffinMark;
IsTail = false;

// Components
if (component == null)
{
ComponentName = null;
BoilingTemperature = double.NaN;
Mr = double.NaN;
return;
}

// Falls back to the peak name when the component has no name.
ComponentName = component.Name ?? peak.Name;

IsAbsolute = component.IsAbsolute;

IsNonMonotonic = component.IsNonMonotonic;
IsOnce = component.IsOnce;
IsIndividual = component.IsIndividual;

BoilingTemperature = component.BoilingTemperature;

FormulaCn = component.FormulaCn;
FormulaHn = component.FormulaHn;
FormulaSn = component.FormulaSn;

Mr = component.Mr;

FixedMr = component.IsFixedMr;
// Counts as a hydrocarbon only when the formula has both carbon and hydrogen atoms.
IsHydrocarbon = FormulaCn > 0 && FormulaHn > 0;
}

/// <summary>
/// Builds a record from an averaged peak wrapper coming from another composition: it has no owner,
/// is treated as lying on the normalization channel, and takes its mass percent, boiling point and
/// molar mass from the wrapper.
/// </summary>
public DistPeak(DhaAveragePeakWrapper peak, DistComponent distComponent)
{
Owner = null;
Area = peak.Area;
ChannelName = peak.ChannelName;
OnNormalizationChannel = true;
OnChannelForHydrocarbonComposition = false;
FromOtherComposition = true;
Name = peak.Peak.Name;
// The carbon number comes from the reference component, then from the wrapper's Cn, then defaults
// to 0; a positive number names the group, so cn 7 gives MakeNameByCn(7, false), while 0 makes the
// peak name the group.
int cn = peak.Component?.CarbonAtomsNumber ?? peak.Cn ?? 0;
string group = cn > 0 ? DistillationCommonFunctions.MakeNameByCn(cn, false) : Name;
OriginalGroup = CommonGroup = group;

Points = peak.Peak.Points;
Identification = peak.Peak.Identification;
Concentration = peak.MassPerc;
K1 = CombineBase.GetCalibrationCoeff(peak.Peak.CalibrationFunc);
IsParaffin = false;
IsTail = false;

IsIndividual = false;
BoilingTemperature = peak.Boiling;
IsOnlyForRibbonTemperatures = false;
IsUseForRibbonTemperatures = false;

Mr = peak.MolarMass;

Welnovel.Reference.Component c = peak.Component;
// Without a reference component only the formula carbon count is set, from the wrapper, and the
// record stays non-absolute and non-hydrocarbon.
if (c == null)
{
ComponentName = null;
FormulaCn = peak.ComponentCn;
return;
}

ComponentName = c.Name ?? peak.Name;

IsAbsolute = true;
IsNonMonotonic = false;
IsOnce = true;

// Formula counts come from the distillation component when one is given; otherwise they are parsed
// from the reference formula, with the wrapper's carbon count used when that formula is null.
if (distComponent != null)
{
FormulaCn = distComponent.FormulaCn;
FormulaHn = distComponent.FormulaHn;
FormulaSn = distComponent.FormulaSn;                                                                                                                   
}                                                                                                                                                       
else                                                                                                                                                    
{                                                                                                                                                       
    var ci = new ChemFormulaInfo(c.Formula);
    FormulaCn = c.Formula == null ? peak.ComponentCn : ci.AtomCount("C");
    FormulaHn = ci.AtomCount("H");
    FormulaSn = ci.AtomCount("S");
}                                                                                                                                                       
// Here carbon alone is enough to count as a hydrocarbon, whereas the other constructor also
// requires hydrogen.
IsHydrocarbon = FormulaCn > 0;                                                                                                                          
                                                                                                                                                        
FixedMr = true;
}

// CloneAsParaffin
private DistPeak()
{ }

public string ComponentName      { get; private set; }
public string Name               { get; private set; }
public string OriginalGroup      { get; private set; }
public string CommonGroup        { get; set; }
public bool OnNormalizationChannel { get; private set; }
public bool OnChannelForHydrocarbonComposition { get; private set; }
public string FinalGroup         { get; set; }
public string ParaffinGroup      { get; set; }
public int ParaffinGroupCn { get; set; }
public bool FromOtherComposition  { get; private set; }
public string ChannelName        { get; private set; }
public PeakPoints Points         { get; private set; }
/// <summary>
/// Null points, and points whose begin and end times are equal, both count as having no points.
/// </summary>
public bool HasPoints            { get { return Points != null && Points.Begin.Time != Points.End.Time; } }
/// <summary>
/// A peak counts as identified only when it has both a name and points of non-zero width.
/// </summary>
public bool IsIdentified         { get { return HasName && HasPoints; } }

public double BoilingTemperature          { get; set; }
public bool IsOnlyForRibbonTemperatures   { get; private set; }
public bool IsUseForRibbonTemperatures    { get; private set; }
/// <summary>
/// NaN marks an unknown temperature, as set when no component is given.
/// </summary>
public bool HasBoilingTemperature         { get { return !double.IsNaN(BoilingTemperature); } }

public double K1         { get; private set; }
public bool HasName      { get { return !string.IsNullOrEmpty(Name); } }

public bool IsParaffin   { get; private set; }
public bool IsTail       { get; set; }

public PeakIdentification Identification { get; private set; }

public bool IsDetected
{
get { return Identification != PeakIdentification.Undetected; }
}

public double Area     { get; private set; }
public double Concentration { get; private set; }

public double Mr           { get; private set; }

public bool IsAbsolute     { get; private set; }
public bool IsOnce         { get; private set; }
public bool IsIndividual   { get; private set; }
public bool IsNonMonotonic { get; private set; }

public bool FixedMr { get; private set; }

public int  FormulaCn { get; private set; }
public int  FormulaHn { get; private set; }
public int  FormulaSn { get; private set; }
public bool IsHydrocarbon { get; private set; }

public double SlicesConcentration
{
// Sums the concentrations of the current slices; an empty list gives 0.
get { return Slices.Sum(s => s.Concentration); }
}

public object Owner { get; private set; }

/// <summary>
/// Starts as an empty list and is filled from outside these types; a clone gets its own new empty
/// list.
/// </summary>
public ICollection<DistSlice> Slices { get; set; } = new List<DistSlice>();

/// <summary>
/// The clone shares Points and Owner with the source and differs only in IsParaffin; slices are not
/// copied, so the clone starts with none.
/// </summary>
public DistPeak CloneAsParaffin()
{
var distPeak = Clone();
distPeak.IsParaffin = true;
return distPeak;
}

/// <summary>
/// Member-wise copy through the private constructor; Slices, IsTail and FixedMr keep their
/// defaults.
/// </summary>
private DistPeak Clone()
{
return new DistPeak
    {
        ChannelName                       = ChannelName,
        OnNormalizationChannel            = OnNormalizationChannel,
        OnChannelForHydrocarbonComposition = OnChannelForHydrocarbonComposition,
        FromOtherComposition             = FromOtherComposition,
        Name                              = Name,
        OriginalGroup                     = OriginalGroup,
        CommonGroup                       = CommonGroup,
        ParaffinGroup                     = ParaffinGroup,
        ParaffinGroupCn                   = ParaffinGroupCn,
        FinalGroup                       = FinalGroup,
        Points                            = Points,
        Identification                  = Identification,
        Concentration                     = Concentration,
        Area                              = Area,
        K1                               = K1,
        IsParaffin                        = IsParaffin,
        ComponentName                     = ComponentName,
        IsAbsolute                       = IsAbsolute,
        IsNonMonotonic                    = IsNonMonotonic,

        BoilingTemperature               = BoilingTemperature,
        IsOnlyForRibbonTemperatures       = IsOnlyForRibbonTemperatures,
        IsUseForRibbonTemperatures        = IsUseForRibbonTemperatures,
        IsOnce                           = IsOnce,
        IsIndividual                      = IsIndividual,
        FormulaCn                        = FormulaCn,
        FormulaHn                        = FormulaHn,
        FormulaSn = FormulaSn,
        IsHydrocarbon = IsHydrocarbon,
        Mr                               = Mr,
        Owner                             = Owner
    };
}
}

public class DistillationPackageResult
{
public DistillationPackageResult(string guid, string packageId)
{
Uid = guid;
PackageId = packageId;
}

public string Uid { get; }
public string PackageId { get; }

public DistPeak[] DistillationPeaks { get; set; }
public DistGroup[] Groups { get; set; }
public DistTemperatureFraction[] TemperatureFractions { get; set; }
public DistTemperatureFraction[] CustomTemperatureFractions { get; set; }
public DistComponentTemperatureFraction[] ComponentTemperatureFractions { get; set; }

public DistillationByComponentInfo[] DistillationByComponentInfos { get; set; }

public TempPercentPair[] Temperature2Percent { get; set; }
public LinearChange LinearChangeTemperature2Percent { get; set; }

/// <summary>
/// Norm is FullNorm plus Residue; for example FullNorm 95 with Residue 5 gives 100.
/// </summary>
public double Norm { get { return FullNorm + Residue; } }

public double Residue { get; set; }

public double FullNorm { get; set; }

public double MinTemperature { get; set; }

public double MaxTemperature { get; set; }
}

public class DistillationStandardResult
{
public DistillationStandardResult(string packageId, string normalizationChannelId, double norm, double residue,
DistPeak[] peaks)
{
PackageId = packageId;
NormalizationChannelId = normalizationChannelId;
Norm = norm;
Residue = residue;
Peaks = peaks;
}

public string PackageId { get; }
public string NormalizationChannelId { get; }

public double Norm { get; }
public double Residue { get; }

public double FullNorm
{
// The reverse of the package result: a norm of 100 with residue 5 gives a FullNorm of 95.
get { return Norm - Residue; }
}

public DistPeak[] Peaks { get; }
}

public class DistRepeatability
{
public double Off { get; set; }
public double K { get; set; }
public double B { get; set; }
public string View { get; set; }

public DistRepeatability()
{
// View starts as an empty string rather than null.
View = "";
}
}

public class DistRepeatabilityRange
{
public double Off { get; set; }
public double Lower { get; set; }
public double Upper { get; set; }
}

/// <summary>
/// Instances are made only through Common and Absolute, and the owner is always the DistPeak the
/// slice was cut from.
/// </summary>
public class DistSlice : IOwned
{
#region fields

private double _mr = double.NaN;
private string _channelId = "";

#endregion

/// <summary>
/// Constructor of DistSlice class
/// </summary>
private DistSlice(DistPeak distPeak,  double time, double temperature, double k1, bool isAbsolute, bool isParaffin, bool isOnce)
{
// distPeak must not be null, because the channel flags are read from it.
Owner    = distPeak;
Time = time;
Temperature = temperature;
K1 = k1;

IsAbsolute = isAbsolute;
IsParaffin = isParaffin;
IsOnce     = isOnce;

OnNormalizationChannel            = distPeak.OnNormalizationChannel;
OnChannelForHydrocarbonComposition = distPeak.OnChannelForHydrocarbonComposition;
}

public string ChannelId
{
// Walks the owner chain up to the enclosing Channel and returns its name, or an empty string when
// none is found.
get { return this.FindOwner<Channel>()?.Name ?? ""; }
set { _channelId = value; }
}

public bool IsAbsolute { get; }

public bool IsParaffin { get; }

public bool IsOnce { get; }

public double Time { get; }

public double K1 { get; set; }

public double Temperature { get; }

public double Area { get; private set; }

public double Mr
{
get { return _mr; }
set
{
// An absolute slice keeps the molar mass copied from its peak, so setting it throws.
if (IsAbsolute) throw new InvalidOperationException("You can't change MolarMass of Absolute slice");
_mr = value;
}
}

public double Mass
{
// Mass is K1 times Area; for example K1 0.5 with area 200 gives 100.
get { return K1 * Area; }
}
private double _concentration;

public double Concentration
{
get { return _concentration; }
set
{
// An absolute slice keeps the peak's concentration, so setting it throws.
if (IsAbsolute) throw new InvalidOperationException("You can't change Concentration of Absolute slice");
_concentration = value;
}
}

public double Percent { get; set; }

public bool OnNormalizationChannel { get; private set; }

public bool OnChannelForHydrocarbonComposition { get; private set; }

public object Owner { get; }

/// <summary>
/// Common slices are never absolute and take IsParaffin and IsOnce from the peak; concentration
/// starts at 0 and is set later through the property.
/// </summary>
public static DistSlice Common(DistPeak peak, double time, double temperature, double k1, double mr,  double area )
{
return new DistSlice(peak, time, temperature, k1, false, peak.IsParaffin, peak.IsOnce)
{
_mr = mr,
Area = area
};
}

public static DistSlice Absolute(DistPeak peak)
{
// Sits at the peak's apex time, or NaN when the peak has no points, at its boiling temperature,
// with IsOnce always false. Field initialisers bypass the guarded setters, which would throw for
// an absolute slice.
return new DistSlice(peak, peak.Points?.Top.Time ?? double.NaN, peak.BoilingTemperature, peak.K1, true, peak.IsParaffin, false)
{
_mr = peak.Mr,
_concentration = peak.Concentration,
Area = peak.Area
};
}
}

public class PeakSliceInfo
{
public int PeakIndex { get; set; }
public string ParaffinGroup { get; set; }
public string CommonGroup { get; set; }

public string FinalGroup { get; set; }
public string Name { get; set; }
public double Time { get; set; }
public double Temperature { get; set; }
public double K1 { get; set; }
public double MolarMass { get; set; }
public double PeakConcentration { get; set; }
public double SliceConcentration { get; set; }
public double PeakArea { get; set; }
public double SliceArea { get; set; }

/// <summary>
/// A peak without points gives one row with NaN time from its first slice, so it needs at least one
/// slice. When enableAllSlices is false, a non-absolute peak with more than three slices gives
/// three rows at its begin, top and end times; the top row uses the last slice at or before the top
/// time, falling back to the first. Peak totals repeat on every row.
/// </summary>
public static IEnumerable<PeakSliceInfo> GetPeakInfo(DistPeak dp, int i, bool enableAllSlices)
{
double dpConcentration = dp.SlicesConcentration;
double dpArea = dp.Slices.Sum(s => s.Area);

var sourceInfo = !dp.HasPoints
? new[]
{
new { Time = double.NaN, Slice = dp.Slices.First() }
}
: !enableAllSlices && !dp.IsAbsolute && dp.Slices.Count() > 3
? new[]
{
new { Time = dp.Points.Begin.Time, Slice = dp.Slices.First() },
new { Time = dp.Points.Top.Time, Slice = dp.Slices.LastOrDefault(s => s.Time <= dp.Points.Top.Time) ?? dp.Slices.First() },
new { Time = dp.Points.End.Time, Slice = dp.Slices.Last() }
}
: dp.Slices.Select(slice => new { Time = slice.Time, Slice = slice });

return sourceInfo
.Select(d => new PeakSliceInfo {
PeakIndex = i,
CommonGroup = dp.CommonGroup,
FinalGroup = dp.FinalGroup,
ParaffinGroup = dp.ParaffinGroup,
Name = dp.Name + (dp.IsParaffin ? "_par" : string.Empty),
Time = d.Time,
Temperature = d.Slice.Temperature,
K1 = d.Slice.K1,
MolarMass = d.Slice.Mr,
PeakConcentration = dpConcentration,
PeakArea = dpArea,
SliceConcentration = d.Slice.Concentration,
SliceArea = d.Slice.Area
})
.ToList();
}
}

/// <summary>
/// Orders entries by category weight first and temperature second; entries with equal weight and
/// temperature compare as equal.
/// </summary>
public class SortCTFComparer : Comparer<ISortCTFData>
{
/// <summary>
/// Each row belongs to one sorting mode, indexed by the enum's integer value. Columns follow
/// GetWeight: 0 hydrocarbon, 1 individual, 2 fraction, 3 other component, 4 sulfur. Lower weights
/// sort first.
/// </summary>
private static readonly int[,] Weights =
{
{0, 1, 2, 3, 4},
{0, 2, 1, 3, 4},
{0, 4, 1, 2, 3},
{0, 3, 1, 2, 4},
{2, 3, 4, 0, 1},
{1, 4, 2, 0, 3},
{1, 3, 2, 0, 4},
};

public SortCTFComparer(DistillationComponentFractionSortingMode sortingMode)
{
SortingMode = sortingMode;
}

public SortCTFComparer()
: this(DistillationComponentFractionSortingMode.First)
{ }

private DistillationComponentFractionSortingMode SortingMode { get; }

public override int Compare(ISortCTFData x, ISortCTFData y)
{
int fwx = GetWeight(SortingMode, x);
int fwy = GetWeight(SortingMode, y);
int cmp = fwx.CompareTo(fwy);
if (cmp != 0)
return cmp;

// Ties on weight fall back to temperature; both arguments are dereferenced, so neither may be
// null.
return x.Temperature.CompareTo(y.Temperature);
}

/// <summary>
/// Categories are checked in a fixed order, so fraction wins over sulfur, sulfur over individual,
/// and individual over hydrocarbon. With row {0, 2, 1, 3, 4}, a fraction weighs 1 and sorts before
/// an individual component weighing 2. A mode value outside 0 to 6 throws IndexOutOfRangeException.
/// </summary>
private static int GetWeight(DistillationComponentFractionSortingMode mode, ISortCTFData x)
{
int n = Convert.ToInt32(mode);
int wg;
if (x.IsFraction)
wg = Weights[n, 2];
else if (x.HasSulfur)
wg = Weights[n, 4];
else if (x.IsIndividual)
wg = Weights[n, 1];
else if (x.IsHydrocarbon)
wg = Weights[n, 0];
else
wg = Weights[n, 3];
return wg;
}
}

public class SortCTFData : ISortCTFData
{
private SortCTFData(string name, double temperature, bool isComponent, int cn, bool isHydrocarbon, int sn, bool isInd)
{
Name = name;
Temperature = temperature;

IsComponent = isComponent;
Cn = cn;
IsHydrocarbon = isHydrocarbon;
Sn = sn;
IsIndividual = isInd;
}

/// <summary>
/// Fractions are not components, so GetWeight puts them in the fraction column.
/// </summary>
public SortCTFData(string name, double temperature)
: this(name, temperature, false, 0, false, 0, false)
{ }
public SortCTFData(string name, double temperature, int cn, bool isHydrocarbon, int sn, bool isInd)
: this(name, temperature, true, cn, isHydrocarbon, sn, isInd)
{ }
public SortCTFData(DistComponent component)
: this(component.Name, component.BoilingTemperature, component.FormulaCn, component.IsHydrocarbon, component.FormulaSn, component.IsIndividual)
{ }

public string Name { get; }
public double Temperature { get; }

public bool IsFraction { get { return !IsComponent; } }
public bool IsComponent { get; }

public int Cn { get; }
public int Sn { get; }
public bool IsHydrocarbon { get; }
/// <summary>
/// Any sulfur atom, even a single one, puts the entry in the sulfur column.
/// </summary>
public bool HasSulfur { get { return Sn>0; } }
public bool IsIndividual { get; }

public bool IsMethane { get { return IsHydrocarbon && Cn == 1; } }

public override string ToString()
{
return Name;
}

public override int GetHashCode()
{
// The hash depends on Name alone, so a null name throws here.
return Name.GetHashCode();
}

public static SortCTFData CreateSortCTFDataByCn(string name, int cn)
{
// Creates a component with temperature 0 that is neither hydrocarbon nor individual and has no
// sulfur, so GetWeight gives it the "other" weight, Weights[n, 3].
return new SortCTFData(name, 0, true, cn, false, 0, false);
}
}

public class TempPercentPair
{
public double Percent;
public double Temperature;

public KeyValuePair<double, double> T2P
{
// T2P is keyed by temperature, while P2T is keyed by percent.
get { return new KeyValuePair<double, double>(Temperature, Percent); }
}

public KeyValuePair<double, double> P2T
{
get { return new KeyValuePair<double, double>(Percent, Temperature); }
}

public TempPercentPair()
{
}

public TempPercentPair(double percent, double temperature)
{
Percent = percent;
Temperature = temperature;
}
}
}
