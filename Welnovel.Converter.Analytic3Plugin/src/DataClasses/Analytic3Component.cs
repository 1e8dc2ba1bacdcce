/*
 * Fills a peak of the chromatogram model from a component's fields, and fills the fields back from
 * a peak, including the peak's calibration function. SelfToNative takes the model chromatogram and
 * finds or creates the channel and peak through the saving dictionaries of the root
 * Analytic3Chromatogram. It then sets the calibration function and returns the chromatogram and
 * peak as a two-item array, which Analytic3ComponentSpecific reads next. SelfFromNative starts
 * from a PeakChannel, reuses or assigns component ids through the loading dictionaries, and ends
 * by deriving CalcFuncType from the function fields. FillFunctionParams and GetCalFuncType
 * translate between that numeric code and the FunctionType name, degree and flags.
 */
using System;
using System.ComponentModel.Composition;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;
using System.Linq;
using CalibrationFunction = Welnovel.Chromatogram.Model.CalibrationFunction;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    /// <summary>
    /// Only the calibration-function settings are declared here; Id, K, Time, Concentration and the
    /// other values used below are inherited.
    /// </summary>
    public class Analytic3Component : ComponentBase
    {
        #region Component properties

        /// <summary>
        /// Holds a CalibrationFunctionType member name as returned by Enum.GetName, and it is
        /// compared as an exact string, so any other text matches no branch below.
        /// </summary>
        [Writable("function_type", "string")]
        public string FunctionType { get; set; }

        [Writable("function_degree", "i4")]
        public int FunctionDegree { get; set; }

        [Writable("function_is_k0_zero", "boolean")]
        public bool FunctionIsK0Zero { get; set; }

        [Writable("function_is_logarythmic", "boolean")]
        public bool FunctionIsLogarythmic { get; set; }

        [Writable("function_is_add", "boolean")]
        public bool FunctionIsAdd { get; set; }

        #endregion Component properties

        #region Realization

        /// <summary>
        /// parentResult must be the model Chromatogram, as the cast throws otherwise; the returned
        /// array puts the chromatogram at index 0 and the peak at index 1.
        /// </summary>
        protected override object SelfToNative(object target, object parentResult)
        {
            Chromatogram.Model.Chromatogram chromatogram = (Chromatogram.Model.Chromatogram) parentResult;
            var root = GetRoot(this);
            // The dictionaries belong to the root and are shared by all components, so components
            // naming the same detector or id reach the same channel or peak.
            if (!(root is Analytic3Chromatogram)) throw new Exception("Root must be Analytic3Chromatogram.");
            var dictionaries = ((Analytic3Chromatogram) root).SavingDictionaries;

            Channel channel = null;
            // An empty DetectorIdRef takes the first registered channel, whichever that is; a
            // non-empty reference missing from the dictionary falls through to a new channel.
            if (String.IsNullOrEmpty(DetectorIdRef)) 
                channel = dictionaries.Channels.Values.FirstOrDefault();
            else if (dictionaries.Channels.ContainsKey(DetectorIdRef))
                channel = dictionaries.Channels[DetectorIdRef];

            if (null == channel)
            {
                channel = new Channel();
                chromatogram.Channels.Add(channel);

                // With an empty DetectorIdRef and no channels yet, the channel is registered under
                // an empty key; a null reference is registered as an empty key.
                dictionaries.Channels.Add(DetectorIdRef ?? String.Empty, channel);
            }

            Welnovel.Chromatogram.Model.Peak peak;

            // A repeated Id reuses the earlier peak, so the later component overwrites its fields
            // below; a new peak goes into the channel chosen above and is registered under Id.
            if (dictionaries.Peaks.ContainsKey(Id))
            {
                peak = dictionaries.Peaks[Id];
            }
            else
            {
                peak = new Peak();
                channel.Peaks.Add(peak);

                dictionaries.Peaks.Add(Id, peak);
            }

            // Without a function name, the numeric CalcFuncType is first turned into name, degree
            // and flags so the branches below see filled fields; for example Parabolic gives
            // Polinomial, degree 2, K0 not zero, not logarithmic. An unknown code leaves
            // FunctionType null, and no function is then assigned.
            if (FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Undefined) ||
                FunctionType == null)
            {
                FillFunctionParams();
            }

            // The three checks compare the same string against different names, so at most one of
            // them assigns a function; the polynomial copies degree, flags and all of K.
            if (FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial))
            {
                var newCalibrationFunc = new PolynomialCalibrationFunction();

                peak.CalibrationFunc = newCalibrationFunc;

                newCalibrationFunc.Degree = FunctionDegree;
                newCalibrationFunc.IsK0Zero = FunctionIsK0Zero;
                newCalibrationFunc.IsLogarithmic = FunctionIsLogarythmic;
                newCalibrationFunc.IsAddition = FunctionIsAdd;
                newCalibrationFunc.K = new Doubles(K);
            }

            if (FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Piecewise))
            {
                peak.CalibrationFunc = new PiecewiseCalibrationFunction();
            }

            // The average coefficient is read from K[1], and becomes 1 when K has fewer than two
            // entries; K = {0, 2.5} gives 2.5.
            if (FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Average))
            {
                peak.CalibrationFunc = new AverageCalibrationFunction {K = (K.Length > 1) ? K[1] : 1};
            }

            // Under external or internal standard calibration, a component with a standard name
            // has any function set above replaced by a tabular one, taking K[1] or 1 the same way.
            if (chromatogram.ProcessCalibration.Type == CalibrationType.ExternalStandard ||
                chromatogram.ProcessCalibration.Type == CalibrationType.InternalStandard)
            {
                if (!String.IsNullOrEmpty(StandardName))
                {
                    peak.CalibrationFunc = new TabularCalibrationFunction { K = (K.Length > 1) ? K[1] : 1 };
                }
            }

            // Missing nullable values become 0, while Concentration and Multiplier are written
            // only when present, so a reused peak keeps its earlier values for those two.
            peak.Retention.Index.Percent = IndexWindow ?? 0;                
            peak.Name = Name;
            peak.Group = Group;
            // Time is scaled by 24 * 60; a null Time stays null through the multiplication and
            // then becomes 0, and Time 0.01 gives 14.4.
            peak.Retention.Time.Value = Time * (24 * 60) ?? 0;
            peak.Retention.Index.Value = LogIndex ?? 0;
            peak.Retention.Time.Percent = TimeWindow ?? 0;
            if(Concentration != null)peak.Concentration.Value = (double) Concentration;
            peak.Concentration.Unit = ConcentrationUnit;
            if(Multiplier != null) peak.Concentration.Multiplier = (double) Multiplier;
            // The native number is cast to PeakResponse without a check, so it is taken as the
            // enum value with the same number.
            peak.Response = (PeakResponse) ResponseType;
            peak.Concentration.Delta = AbsStdError ?? 0;
            peak.Standard = StandardName;

            var res = new object[]{chromatogram, peak};
            // Only a component with no detector reference gets its calculated concentration and
            // Usual identification set here.
            if (String.IsNullOrEmpty(DetectorIdRef))
            {
                peak.Calculation.Concentration.Value = Concentration ?? 0;
                peak.Identification = PeakIdentification.Usual;
            }

            return res;
        }

        /// <summary>
        /// Maps CalcFuncType onto the function fields; an unknown code changes nothing. Adding and
        /// Average set only the type, and Adding also the add flag, so degree and the other flags
        /// keep their previous values; Broken3RdDegree is the one code mapped to Piecewise.
        /// </summary>
        protected void FillFunctionParams()
        {
            switch (CalcFuncType)
            {
                    case (int)CalFuncType.StraightWithZeroInterception:
                    FunctionDegree = 1;
                FunctionIsK0Zero = true;
                FunctionIsLogarythmic = false;
                FunctionType = Enum.GetName(typeof (CalibrationFunctionType), CalibrationFunctionType.Polinomial);
                break;

                    case (int)CalFuncType.Straight:
                    FunctionDegree = 1;
                FunctionIsK0Zero = false;
                FunctionIsLogarythmic = false;
                FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial);
                break;

                    case (int)CalFuncType.Parabolic:
                    FunctionDegree = 2;
                FunctionIsK0Zero = false;
                FunctionIsLogarythmic = false;
                FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial);
                break;

                    case (int)CalFuncType.Exponentiation:
                    FunctionDegree = 1;
                FunctionIsK0Zero = false;
                FunctionIsLogarythmic = false;
                FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial);
                break;

                    case (int)CalFuncType.Logariphmic:
                    FunctionDegree = 1;
                FunctionIsK0Zero = false;
                FunctionIsLogarythmic = true;
                FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial);
                break;

                    case (int)CalFuncType.Adding:
                    FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial);
                FunctionIsAdd = true;
                break;

                    case (int)CalFuncType.Broken3RdDegree:
                    FunctionDegree = 3;
                FunctionIsK0Zero = true;
                FunctionIsLogarythmic = false;
                FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Piecewise);
                break;

                    case (int)CalFuncType.Polynomial3Degree:
                    FunctionDegree = 3;
                FunctionIsK0Zero = true;
                FunctionIsLogarythmic = false;
                FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial);
                break;

                    case (int)CalFuncType.Polynomial3DegreeNonZero:
                    FunctionDegree = 3;
                FunctionIsK0Zero = false;
                FunctionIsLogarythmic = false;
                FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial);
                break;

                    case (int)CalFuncType.Average:
                FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Average);
                break;

                default: break;
            }
        }
                
        /// <summary>
        /// Checks run in order and the first match wins, so the order decides between combinations
        /// that fit several checks; degree 3, K0 zero, not logarithmic and Piecewise gives
        /// Broken3RdDegree.
        /// </summary>
        protected int GetCalFuncType()
        {
            if (FunctionDegree == 1 && FunctionIsK0Zero && !FunctionIsLogarythmic && FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial))
                return (int)CalFuncType.StraightWithZeroInterception;
            if (FunctionDegree == 1 && !FunctionIsK0Zero && !FunctionIsLogarythmic && FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial))
                return (int)CalFuncType.Straight;
            if (FunctionDegree == 2 && !FunctionIsK0Zero && !FunctionIsLogarythmic && FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial))
                return (int)CalFuncType.Parabolic;
            if (FunctionDegree == 1 && !FunctionIsK0Zero && !FunctionIsLogarythmic && FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial))
                return (int)CalFuncType.Exponentiation;
            if (FunctionDegree == 1 && !FunctionIsK0Zero && FunctionIsLogarythmic && FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial))
                return (int)CalFuncType.Logariphmic;
            if (FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial) && FunctionIsAdd)
                return (int)CalFuncType.Adding;
            if (FunctionDegree == 3 && FunctionIsK0Zero && !FunctionIsLogarythmic && FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Piecewise))
                return (int)CalFuncType.Broken3RdDegree;
            if (FunctionDegree == 3 && FunctionIsK0Zero && !FunctionIsLogarythmic && FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial))
                return (int)CalFuncType.Polynomial3Degree;
            if (FunctionDegree == 3 && !FunctionIsK0Zero && !FunctionIsLogarythmic && FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Polinomial))
                return (int)CalFuncType.Polynomial3DegreeNonZero;
            if (FunctionType == Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Average))
                return (int)CalFuncType.Average;
            // Returned when no combination matches, for example for a tabular function, whose
            // FunctionType is Undefined. Written back, -100 reaches the default branch of
            // FillFunctionParams and leaves the fields as they are.
            return -100;
        }

        /// <summary>
        /// parentResult must be a PeakChannel; the model peak is returned so the specific element
        /// reads from it.
        /// </summary>
        protected override object SelfFromNative(object source, object parentResult)
        {
            var root = GetRoot(this);
            if (!(root is Analytic3Chromatogram)) throw new Exception("Root must be Analytic3Chromatogram.");
            var dictionaries = ((Analytic3Chromatogram)root).LoadingDictionaries;

            var peakChannel = (PeakChannel) parentResult;
            var peak = peakChannel.Peak;
            var channel = peakChannel.Channel;

            // The detector id comes from the channel name when DetectorsHelper yields one,
            // otherwise from the PeakChannel's own ChannelId.
            DetectorIdRef = CommonTypes.Helpers.DetectorsHelper.GetId(channel.Name) ?? peakChannel.ChannelId;
            // Component ids are kept per model peak id, so the same peak read twice gets the same
            // id; a new id comes from GetNewId and is recorded for later reads.
            if (dictionaries.Components.ContainsKey(peakChannel.PeakId))
            {
                Id = dictionaries.Components[peakChannel.PeakId];
            }
            else
            {
                Id = GetNewId();
                dictionaries.Components.Add(peakChannel.PeakId, Id);
            }

            // Each function kind sets FunctionType. For the non-polynomial kinds, degree and flags
            // keep their previous values, and a function of none of these kinds leaves
            // FunctionType unchanged.
            if (peak.CalibrationFunc is PolynomialCalibrationFunction)
            {
                FunctionType = Enum.GetName(typeof (CalibrationFunctionType), CalibrationFunctionType.Polinomial);
                PolynomialCalibrationFunction ntData = peak.CalibrationFunc as PolynomialCalibrationFunction;
                FunctionDegree = ntData.Degree;
                FunctionIsLogarythmic = ntData.IsLogarithmic;
                FunctionIsK0Zero = ntData.IsK0Zero;
                FunctionIsAdd = ntData.IsAddition;
                K = ntData.K.ToArray();
            }

            if (peak.CalibrationFunc is PiecewiseCalibrationFunction)
            {
                FunctionType = Enum.GetName(typeof (CalibrationFunctionType), CalibrationFunctionType.Piecewise);
            }

            if (peak.CalibrationFunc is AverageCalibrationFunction)
            {
                FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Average);
                // K is laid out as {0, k} so that SelfToNative finds the coefficient at K[1]
                // again.
                K = new double[] {0, ((AverageCalibrationFunction) peak.CalibrationFunc).K};
            }

            if (peak.CalibrationFunc is TabularCalibrationFunction)
            {
                // Undefined makes SelfToNative run FillFunctionParams, and the tabular function
                // itself is rebuilt there only under standard calibration with a StandardName.
                FunctionType = Enum.GetName(typeof(CalibrationFunctionType), CalibrationFunctionType.Undefined);
                K = new double[] { 0, ((TabularCalibrationFunction)peak.CalibrationFunc).K };
            }
            
            // Must follow the function fields above, since it reads them.
            CalcFuncType = GetCalFuncType();
            
            Name = peak.Name;
            Group = peak.Group;
            // The inverse of the scaling in SelfToNative, so a retention time of 14.4 gives Time
            // 0.01.
            Time = peak.Retention.Time.Value / (24 * 60);
            LineIndex = peak.Retention.Index.Value;
            IdentifyType = 0;
            Concentration = peak.Concentration.Value;
            ConcentrationUnit = peak.Concentration.Unit;
            Multiplier = peak.Concentration.Multiplier;
            IndexWindow = peak.Retention.Index.Percent;
            ResponseType = (int) peak.Response;
            TimeWindow = peak.Retention.Time.Percent;
            AbsStdError = peak.Concentration.Delta;
            StandardName = peak.Standard;

            return peak;
        }

        #endregion Realization

        /// <summary>
        /// Supplies the element that carries identification, limits, volume and the extra values of
        /// the same peak.
        /// </summary>
        protected override SpecificBase GetSpecific()
        {
            return new Analytic3ComponentSpecific();
        }
    }
}
