/*
 * Param subtype that adds no state or behaviour; its two constructors, taking either a ParamInfos
 * or a single ParamInfo, forward all arguments to the base.
 */
using Welnovel.Panel.Common;

namespace Welnovel.Panel.PM2
{
    public class PeripheryParam : Param
    {
        public PeripheryParam(string deviceId, int deviceNumber, string paramId, ParamInfos infos, IInstrument owner) : base(deviceId, deviceNumber, paramId, infos, owner)
        {
        }

        public PeripheryParam(string deviceId, int deviceNumber, string paramId, ParamInfo info, IInstrument owner) : base(deviceId, deviceNumber, paramId, info, owner)
        {
        }
    }
}
