/*
 * Fills one peak from a NetCDF reader at a given peak index. NetCDFPeakSource pairs the reader
 * with that index and is what NetCDFPeaks hands out. SelfFromNative reads the per-peak variables
 * at that index into the peak's fields, converting times to days. It also links each named peak to
 * a component id kept in the shared LoadDictionary.Components map.
 */
using System;
using System.ComponentModel.Composition;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.NetCDFPlugin.Helpers;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    public class NetCDFPeakSource
    {
        public NetCdfReader Reader{get;set;}
        public int PeakIndex{get;set;}
    }

    [Export(typeof(IPeak))]
    public class NetCDFPeak : PeakBase
    {
        public string Name{get;set;}

        protected override object SelfFromNative(object source, object parentResult)
        {
            var reader = parentResult as NetCDFPeakSource;
            // Any other parent result is returned unchanged, and the peak is left unfilled.
            if (reader == null)
            {
                return parentResult;
            }
            this.Id = GetNewId();

            var peakName = reader.Reader.GetStringVariable("peak_name", reader.PeakIndex);
            if(!string.IsNullOrEmpty(peakName))
            {
                // Peaks with the same name reuse one component id. A new name gets a fresh id,
                // which is stored for later peaks: for example, two "X" peaks both get the id made
                // for the first.
                if(LoadDictionary.Components.ContainsKey(peakName))
                {
                    this.ComponentIdRef = LoadDictionary.Components[peakName];
                }
                else
                {
                    this.ComponentIdRef = GetNewId();
                    LoadDictionary.Components[peakName] = this.ComponentIdRef;
                }
            }
            // Dividing by 86400 seconds per day turns the value into days, so 43200 becomes 0.5.
            this.BeginTime = reader.Reader.GetFloatVariable("baseline_start_time", reader.PeakIndex) / TimeSpan.FromDays(1).TotalSeconds;
            this.EndTime = reader.Reader.GetFloatVariable("baseline_stop_time", reader.PeakIndex) / TimeSpan.FromDays(1).TotalSeconds;
            this.BeginResponse = reader.Reader.GetFloatVariable("baseline_start_value", reader.PeakIndex);
            this.EndResponse = reader.Reader.GetFloatVariable("baseline_stop_value", reader.PeakIndex);
            this.Area = reader.Reader.GetFloatVariable("peak_area", reader.PeakIndex);
            this.Height = reader.Reader.GetFloatVariable("peak_height", reader.PeakIndex);
            this.TopTime = reader.Reader.GetFloatVariable("peak_retention_time", reader.PeakIndex) / TimeSpan.FromDays(1).TotalSeconds;
            this.LineIndex = this.LogIndex = reader.Reader.GetFloatVariable("retention_index", reader.PeakIndex);
            this.Concentration = reader.Reader.GetFloatVariable("peak_amount", reader.PeakIndex);
            return parentResult;
        }

        protected override SpecificBase GetPeakSpecific()
        {
            return null;
        }
    }
}
