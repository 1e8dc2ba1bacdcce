/*
 * Andi holds the dimension, attribute and variable names used in ANDI chromatography NetCDF files,
 * along with extension methods that turn dates into text and lay out a file through NetCdfWriter.
 * DefineC12 declares everything in a fixed sequence: the string-length dimensions, then the point
 * and peak dimensions, then scalar and per-peak variables, then variable and global attributes.
 * Each dimension is declared before any variable that names it. The only per-call inputs are the
 * two counts and the injection time; every other value written is a literal in this class.
 */
using System;
using System.Globalization;
using System.Text;

namespace Welnovel.Converter.NetCDFPlugin.Helpers
{
    /// <summary>
    /// ANDI names for dimensions, attributes and variables, plus helpers that set up a NetCDF file
    /// for writing.
    /// </summary>
    public static class Andi
    {
        //Dimensions
        public const string String2 = "_2_byte_string";
        /// <summary>
        /// In each string-length name, the digits match the length DefineC12 gives that dimension,
        /// so String4 becomes a dimension of length 4.
        /// </summary>
        public const string String4 = "_4_byte_string";
        public const string String8 = "_8_byte_string";
        public const string String16 = "_16_byte_string";
        public const string String32 = "_32_byte_string";
        public const string String64 = "_64_byte_string";
        public const string String128 = "_128_byte_string";
        public const string String255 = "_255_byte_string";

        //Variable attributes
        public const string Encoding = "_Encoding";

        //Header attributes
        public const string DatasetCompleteness = "dataset_completeness";
        /// <summary>
        /// DefineC12 writes the literal "1.0" under this name.
        /// </summary>
        public const string AiaTemplateRevision = "aia_template_revision";
        /// <summary>
        /// DefineC12 writes the literal "2.3" under this name.
        /// </summary>
        public const string NetCdfRevision = "netcdf_revision";
        public const string Languages = "languages";
        public const string AdministrativeComments = "administrative_comments";

        /// <summary>
        /// DefineC12 always writes "Welnovel" here, whatever the input data.
        /// </summary>
        public const string DatasetOrigin = "dataset_origin";
        public const string DatasetOwner = "dataset_owner";
        /// <summary>
        /// DefineC12 fills this with DateTime.Now at the moment of writing, not with a time
        /// supplied by the caller.
        /// </summary>
        public const string DatasetDateTimeStamp = "dataset_date_time_stamp";
        /// <summary>
        /// DefineC12 fills this from its injectionDateTime argument, formatted by ToAndiString.
        /// </summary>
        public const string InjectionDateTimeStamp = "injection_date_time_stamp"; 
        public const string ExperimentTitle = "experiment_title";
        public const string OperatorName = "operator_name";
        public const string SeparationExperimentType = "separation_experiment_type";
        public const string CompanyMethodName = "company_method_name";
        public const string CompanyMethodId = "company_method_id";
        public const string PreExperimentProgramName = "pre_experiment_program_name";
        public const string PostExperimentProgramname = "post_experiment_programname";
        public const string SourceFileReference = "source_file_reference"; 
        public const string ErrorLog = "error_log"; 
     
        public const string SampleIdComments = "sample_id_comments";
        public const string SampleId = "sample_id";
        public const string SampleName = "sample_name";
        public const string SampleType = "sample_type";
        public const string SampleInjectionVolume = "sample_injection_volume";
        public const string SampleAmount = "sample_amount";
      
        public const string DetectionMethodTableName = "detection_method_table_name";
        public const string DetectionMethodComments = "detection_method_comments";
        public const string DetectionMethodName ="detection_method_name";
        public const string DetectorName = "detector_name";
        public const string DetectorMaximumValue = "detector_maximum_value";
        public const string DetectorMinimumValue = "detector_minimum_value";
        public const string DetectorUnit = "detector_unit";
        /// <summary>
        /// Used as the dimension name whose length is samplesCount, which makes it the length of
        /// ordinate_values.
        /// </summary>
        public const string PointNumber = "point_number";
        

        //Raw data table
        public const string RawDataTableName = "raw_data_table_name";
        /// <summary>
        /// Holds names only; DefineC12 declares ActualRunLength, ActualSamplingInterval and
        /// ActualDelayTime as variables but defines no variable under this name.
        /// </summary>
        public const string RetentionUnit = "retention_unit";
        public const string ActualRunLength = "actual_run_length";
        public const string ActualSamplingInterval = "actual_sampling_interval";
        public const string ActualDelayTime = "actual_delay_time";
        public const string OrdinateValues = "ordinate_values";
        /// <summary>
        /// DefineC12 stores this as an attribute of ordinate_values rather than as a global
        /// attribute.
        /// </summary>
        public const string UniformSamplingFlag = "uniform_sampling_flag";
        public const string RawDataRetention = "raw_data_retention";
        /// <summary>
        /// Also written as an attribute of ordinate_values, and always with the fixed value "1".
        /// </summary>
        public const string AutosamplerPosition = "autosampler_position";

        //Peak data
        public const string PeakNumber = "peak_number";

        //Peak processing results table
        public const string PeakProcessingResultsTableName = "peak_processing_results_table_name";
        public const string PeakProcessingResultsComments = "peak_processing_results_comments";
        public const string PeakProcessingMethodName = "peak_processing_method_name";
        /// <summary>
        /// Files carry the string value, peak_processing_date_time_stamp, which is longer than the
        /// constant's name.
        /// </summary>
        public const string PeakProcessingDate = "peak_processing_date_time_stamp";


        //Peak Data Variables

        public const string PeakRetentionTime = "peak_retention_time";
        /// <summary>
        /// DefineC12 declares this as a character variable sized PeakNumber by String128, with an
        /// _Encoding attribute.
        /// </summary>
        public const string PeakName = "peak_name";
        public const string PeakAmount = "peak_amount";
        public const string PeakAmountUnit = "peak_amount_unit";
        public const string PeakStartTime = "peak_start_time";
        public const string PeakEndTime = "peak_end_time";
        public const string PeakWidth = "peak_width";
        public const string PeakArea = "peak_area";
        public const string PeakAreaPercent = "peak_area_percent";
        public const string PeakHeight = "peak_height";
        public const string PeakHeightPercent = "peak_height_percent";
        public const string BaselineStartValue = "baseline_start_value";
        public const string BaselineStartTime = "baseline_start_time";
        public const string BaselineStopTime = "baseline_stop_time";
        public const string BaselineStopValue = "baseline_stop_value";
        public const string PeakStartDetectionCode = "peak_start_detection_code";
        public const string PeakStopDetectionCode = "peak_stop_detection_code";
        public const string RetentionIndex = "retention_index";
        public const string MigrationTime = "migration_time";
        public const string PeakAsymmetry = "peak_asymmetry";
        public const string PeakEfficiency = "peak_efficiency";
        public const string MassOnColumn = "mass_on_column";
        public const string ManuallyReintegratedPeaks = "manually_reintegrated_peaks";

        #region Funcs

        /// <summary>
        /// The "zzz" part gives an offset such as "+03:00"; ToAndiString strips the colon, yielding
        /// e.g. "20240115103000+0300".
        /// </summary>
        private const string DateTimeFormat = "yyyyMMddHHmmsszzz";

        /// <summary>
        /// Removing ":" also changes the offset text, so the result is not the exact format that
        /// ParseAsDateTime expects.
        /// </summary>
        public static string ToAndiString(this DateTime datetime)
        {
            // The "zzz" offset comes from the machine's local time zone unless the value's Kind is
            // Utc, in which case it is "+00:00". The same clock time can therefore give different
            // strings on different machines.
            return datetime.ToString(DateTimeFormat).Replace(":", String.Empty);
        }

        /// <summary>
        /// Expects text in the exact DateTimeFormat pattern, offset colon included, and throws a
        /// FormatException for any other text.
        /// </summary>
        public static DateTime ParseAsDateTime(string datetime)
        {
            // When the text carries an offset, ParseExact converts the moment to the machine's
            // local time. The returned clock time can therefore differ from the digits in the
            // string.
            return DateTime.ParseExact(datetime, DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Declares the dimensions, variables and global attributes of a chromatography file.
        /// samplesCount sets the length of ordinate_values and peaksCount the length of every peak
        /// variable, so the data written afterwards must match these counts.
        /// </summary>
        public static void DefineC12(this NetCdfWriter writer, int samplesCount, int peaksCount, DateTime injectionDateTime)
        {
            // String-length dimensions come first and have fixed sizes that do not depend on the
            // arguments.
            writer.DefineDimension(String2, 2);
            writer.DefineDimension(String4, 4);
            writer.DefineDimension(String8, 8);
            writer.DefineDimension(String16, 16);
            writer.DefineDimension(String32, 32);
            writer.DefineDimension(String64, 64);
            writer.DefineDimension(String128, 128);
            // Fixed-width string dimensions; PeakName uses String128, so each peak name gets 128
            // characters.
            writer.DefineDimension(String255, 255);

            // These two dimensions are the only ones sized by the caller: one entry per sample and
            // one per peak.
            writer.DefineDimension(PointNumber, samplesCount);
            writer.DefineDimension(PeakNumber, peaksCount);

            // These variables are declared with no dimension, so each holds a single float for the
            // whole file.
            writer.DefineVariable(DetectorMaximumValue, typeof(float));
            writer.DefineVariable(DetectorMinimumValue, typeof(float));
            writer.DefineVariable(ActualRunLength, typeof (float));
            writer.DefineVariable(ActualSamplingInterval, typeof (float));
            writer.DefineVariable(ActualDelayTime, typeof(float));
            
            // Declared over PointNumber, so it holds exactly samplesCount floats in sample order.
            writer.DefineVariable(OrdinateValues, typeof (float), PointNumber);
            // Marks the samples as equally spaced, so retention times come from
            // actual_sampling_interval and actual_delay_time rather than a stored time axis.
            writer.DefineStringAttribute(OrdinateValues, UniformSamplingFlag, "Y");
            // Written as a literal, so the input does not control the stated autosampler position.
            writer.DefineStringAttribute(OrdinateValues, AutosamplerPosition, "1");

            // The first of the per-peak arrays, each indexed by PeakNumber.
            writer.DefineVariable(PeakRetentionTime, typeof (float), PeakNumber);
            // Two-dimensional character array: one row for each peak, each row String128
            // characters long.
            writer.DefineVariable(PeakName, typeof(string), PeakNumber, String128);
            // Labels the bytes in each name row as UTF-8 for readers of the file.
            writer.DefineStringAttribute(PeakName, Encoding, "UTF-8");

            // Every per-peak variable shares the PeakNumber dimension, so index i in PeakArea,
            // PeakHeight and the rest all refer to the same peak.
            writer.DefineVariable(PeakAmount, typeof (float), PeakNumber);
            writer.DefineVariable(PeakStartTime, typeof (float), PeakNumber);
            writer.DefineVariable(PeakEndTime, typeof (float), PeakNumber);
            writer.DefineVariable(PeakWidth, typeof (float), PeakNumber);
            writer.DefineVariable(PeakArea, typeof (float), PeakNumber);
            writer.DefineVariable(PeakHeight, typeof (float), PeakNumber);
            // Baseline start and stop each come as a time and value pair per peak, giving four
            // parallel arrays.
            writer.DefineVariable(BaselineStartTime, typeof (float), PeakNumber);
            writer.DefineVariable(BaselineStartValue, typeof (float), PeakNumber);
            writer.DefineVariable(BaselineStopTime, typeof (float), PeakNumber);
            writer.DefineVariable(BaselineStopValue, typeof (float), PeakNumber);

            // A null variable name puts the attribute on the whole file instead of on a single
            // variable.
            writer.DefineStringAttribute(null, DatasetCompleteness, "C1+C2");
            // Fixed text that ignores the arguments and names no owner or operator.
            writer.DefineStringAttribute(null, DatasetOrigin, "Welnovel");
            writer.DefineStringAttribute(null, AiaTemplateRevision, "1.0");
            // Only a revision string is written here; it does not select the file's actual on-disk
            // format.
            writer.DefineStringAttribute(null, NetCdfRevision, "2.3");

            // Because ToAndiString is used, the offset is stored without its colon, for example
            // "+0300" rather than "+03:00".
            writer.DefineStringAttribute(null, InjectionDateTimeStamp, injectionDateTime.ToAndiString());

            // The dataset stamp uses the local time of writing, while the injection stamp comes
            // from the caller.
            writer.DefineStringAttribute(null, DatasetDateTimeStamp, DateTime.Now.ToAndiString());
        }

        #endregion
    }
}
