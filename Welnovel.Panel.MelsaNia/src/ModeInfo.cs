/*
 * Answers analysis-time queries for a channel by looking up an AnalysisTime parameter in the
 * shared Params set.
 */
using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.MelsaNia
{
    class ModeInfo : IModeInfo
    {
        private readonly Params _parameters;

        public ModeInfo(Params parameters)
        {
            _parameters = parameters;
        }

        public double GetAnalysisTime(int channel)
        {
            var param = _parameters["H", channel, "AnalysisTime"];
            if (param != null)
                return Convert.ToDouble(param.Assigned);
            return double.NaN;
        }
    }
}
