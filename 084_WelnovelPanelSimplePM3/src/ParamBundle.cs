using Welnovel.Panel.Common;
using Welnovel.Panel.CommonPM3;

namespace Welnovel.Panel.SimplePM3
{
    /// <summary>
    /// Holds a parameter together with its type. Both are fixed once constructed.
    /// </summary>
    internal class ParamBundle
    {
        public ParamBundle(Param param, ParamType paramType)
        {
            Param = param;
            ParamType = paramType;
        }

        public Param Param { get; private set; }

        public ParamType ParamType { get; private set; }
    }
}
