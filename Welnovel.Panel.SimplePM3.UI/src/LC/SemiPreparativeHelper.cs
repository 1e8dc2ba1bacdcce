/*
 * Reports whether a program Param belongs to a chromatograph device that is in semi-preparative
 * mode.
 */
using System;
using System.Linq;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    public static class SemiPreparativeHelper
    {
        public static bool IsSemiPreparative(Param param)
        {
            if (param == null) return false;

            var device = param.Tag as ChromatographDevice;

            var paramSemiPreparative = device != null ? device.Params.FirstOrDefault(p => p.Id.ParamId == "SemiPreparativeMode") : null;

            // true.Equals gives true only for a boxed bool true, so null, false or the string
            // "True" yield false.
            return paramSemiPreparative != null && true.Equals(paramSemiPreparative.Assigned);
        }
    }
}
