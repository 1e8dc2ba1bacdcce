/*
 * Fills one component from one peak of a NetCDF file, where parentResult is a NetCDFPeakSource
 * holding the reader and the peak index; any other parentResult is passed through unchanged.
 * Components with the same peak name share one ID through LoadDictionary, and all of them take the
 * detector ID kept there, which is created on first use.
 */
using System;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    public class NetCDFComponent : ComponentBase
    {
        protected override object SelfFromNative(object source, object parentResult)
        {
            var data = parentResult as NetCDFPeakSource;
            if (data == null) return parentResult;

            Name = data.Reader.GetStringVariable("peak_name", data.PeakIndex);
            if (LoadDictionary.Components.ContainsKey(Name))
            {
                Id = LoadDictionary.Components[Name];
            }
            else
            {
                Id = GetNewId();
                LoadDictionary.Components[Name] = Id;
            }

            if (string.IsNullOrEmpty(LoadDictionary.ChannelId))
            {
                DetectorIdRef = GetNewId();
                LoadDictionary.ChannelId = DetectorIdRef;
            }
            else
            {
                DetectorIdRef = LoadDictionary.ChannelId;
            }
            
            // Seconds divided by 86400 give days, e.g. 120 s becomes about 0.00139.
            Time = data.Reader.GetFloatVariable("peak_retention_time", data.PeakIndex) / TimeSpan.FromDays(1).TotalSeconds;
            
            return parentResult;
        }

        protected override SpecificBase GetSpecific()
        {
            return null;
        }
    }
}
