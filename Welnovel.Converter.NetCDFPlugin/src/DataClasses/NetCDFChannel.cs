/*
 * Builds one signal channel from a NetCDF file, using the reader that arrives as the parent
 * result. Writing back to NetCDF is not supported. It reads the name and unit attributes, the
 * point count, the sampling interval and every sample value.
 */
using System;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.NetCDFPlugin.Helpers;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    public class NetCDFChannel : ChannelBase
    {
        #region Methods

        protected override object SelfToNative(object target, object parentResult)
        {
            throw new NotSupportedException();
        }
        protected override object SelfFromNative(object source, object parentResult)
        {
            Id = GetNewId();
            var reader = parentResult as NetCdfReader;

            // Without a reader, the channel keeps only its new id and the parent result passes on
            // unchanged.
            if(reader == null)
                return parentResult;

            Name = reader.GetStringAttribute(null, "detector_name");
            Unit = reader.GetStringAttribute(null, "detector_unit");
           
            var count = reader.GetDimensionLength("point_number");


            // Frequency is the reciprocal of the sampling interval, so an interval of 0.5 gives 2.
            Frequency = 1f / reader.GetFloatVariable("actual_sampling_interval");

            // A missing point_number dimension gives a null count, which becomes zero here, so
            // Samples is then empty.
            Samples = new double[count.GetValueOrDefault()];
            for (var i = 0; i < Samples.Length; i++)
            {
                // If ordinate_values is missing, the reader returns null, so each sample becomes
                // NaN instead of the loop failing.
                Samples[i] = reader.GetFloatVariable("ordinate_values", i) ?? float.NaN;
            }

            IsIntegrable = true;
            return parentResult;
        }

        protected override CommonTypes.SpecificBase GetChannelSpecificInstance()
        {
            return null;
        }

        protected override CommonTypes.PeaksBase GetPeaksInstance()
        {
            return new NetCDFPeaks();
        }

        #endregion
    }

}
