/*
 * Turns an analysis status and its Analysis into display text for a multi-binding. Active states
 * get the current vial appended, and Waiting and NotActive show the status text alone. Conversion
 * back is not supported.
 */
namespace AS2MOld
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Преобразователь состояния выполнения анализа в текст.
    /// </summary>
    internal class StatusConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than two values there is nothing to format, so the target gets null.
            if(values.Length < 2)
                return null;
            // A first value that is unset or not an AnalysisStatus also gives null.
            if(!(values[0] is AnalysisStatus))
                return null;
            var analysisStatus = ( AnalysisStatus )values[0];
            var anal=values[1] as Analysis;
            switch ( analysisStatus )
            {
                case AnalysisStatus.Sampling:
                case AnalysisStatus.Analysis:
                case AnalysisStatus.Finished:
                case AnalysisStatus.Missing:
                case AnalysisStatus.Interrupted:
                case AnalysisStatus.Paused:
                case AnalysisStatus.RunMethod:
                    // For example, Sampling with CurrentVial 3 gives the text for Sampling
                    // followed by " Виала - 3".
                    return $"{GetStatus( analysisStatus )} Виала - {anal.CurrentVial}";
                case AnalysisStatus.Waiting:
                case AnalysisStatus.NotActive:
                    return GetStatus( analysisStatus );
                // Any status value outside the listed cases throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException( );
            }
        }

        private static string GetStatus(AnalysisStatus status)
        {
            // The wording comes from whatever TypeConverter TypeDescriptor finds for
            // AnalysisStatus, not from this class.
            return TypeDescriptor.GetConverter( typeof( AnalysisStatus ) ).ConvertToString( status );
        }

        /// <inheritdoc />
        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            return new object[0];
        }
    }
}
