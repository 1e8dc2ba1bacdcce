/*
 * Turns a vial ProcessingState into its localized display text from the ASCommon resources, for
 * use in one-way bindings. The static Convert holds the mapping; the IValueConverter Convert only
 * casts the bound value and calls it.
 */
using System;
using System.Windows.Data;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public class StateToString : IValueConverter
    {
        /// <summary>
        /// Public and static, so code outside bindings can get the same text without a converter
        /// instance.
        /// </summary>
        public static string Convert(ASVial.ProcessingState state)
        {
            switch (state)
            {
                case ASVial.ProcessingState.Transfer:
                    return global::ASCommon.Properties.Resources.ProcessingState_Transfer;
                case ASVial.ProcessingState.ErrorTransfer:
                    return global::ASCommon.Properties.Resources.ProcessingState_ErrorTransfer;
                case ASVial.ProcessingState.Incubation:
                    return global::ASCommon.Properties.Resources.ProcessingState_Incubation;
                case ASVial.ProcessingState.Sampling:
                    return global::ASCommon.Properties.Resources.ProcessingState_Sampling;
                case ASVial.ProcessingState.Analyse:
                    return global::ASCommon.Properties.Resources.ProcessingState_Analyse;
                case ASVial.ProcessingState.InterruptAnalyse:
                    return global::ASCommon.Properties.Resources.ProcessingState_InterruptAnalyse;
                case ASVial.ProcessingState.Paused:
                    return global::ASCommon.Properties.Resources.ProcessingState_Paused;
                case ASVial.ProcessingState.Cleaning:
                    return global::ASCommon.Properties.Resources.ProcessingState_Cleaning;
                case ASVial.ProcessingState.Scipped:
                    return global::ASCommon.Properties.Resources.ProcessingState_Scipped;
                case ASVial.ProcessingState.Done:
                    return global::ASCommon.Properties.Resources.ProcessingState_Done;
                // Any value not listed above displays as an empty string.
                default:
                    return string.Empty;
            }
        }
        // Model -> ViewModel
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing a null or a value of another type throws; the catch turns that into an
            // empty string instead of a binding error.
            try
            {
                return Convert((ASVial.ProcessingState)value);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        // ViewModel -> Model
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Text cannot be mapped back to a state, so bindings using this converter must be
            // one-way.
            throw new NotImplementedException();
        }
    }
}
