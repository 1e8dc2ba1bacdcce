/*
 * Pairs a Param with its ParamType, which defaults to Measured; both are set only by the
 * constructor.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.CommonPM3;
using Param = Welnovel.Panel.Common.Param;

namespace Welnovel.Panel.SimplePM3
{
    internal class ParamBundle
    {
        public ParamBundle(Param param, ParamType type = ParamType.Measured)
        {
            Param = param;
            ParamType = type;
        }

        public Param Param { get; private set; }

        public ParamType ParamType { get; private set; }
    }
}
