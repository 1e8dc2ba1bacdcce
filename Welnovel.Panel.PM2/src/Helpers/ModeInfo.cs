/*
 * Reads the assigned analysis time for a channel from the parameter set, and gives NaN when that
 * parameter does not exist.
 */
using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.PM2.Helpers
{
    internal class ModeInfo : IModeInfo
    {
        private readonly Welnovel.Panel.Common.Params _parameters;

        public ModeInfo(Params parameters)
        {
            _parameters = parameters;
        }

        public double GetAnalysisTime(int channel)
        {
            var p = _parameters["H", channel, "AnalysisTime"];
            return p != null ? Convert.ToDouble(p.Assigned) : double.NaN;
        }       
    }
}
