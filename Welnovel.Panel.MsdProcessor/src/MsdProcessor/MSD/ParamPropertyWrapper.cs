/*
 * Adjustable parameter that PropertyCollector creates for each leaf property. Both constructors
 * pass straight to AdjustableParam, and Frequency is fixed at 6.0.
 */
using Welnovel.Panel.Common;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    public class ParamPropertyWrapper : AdjustableParam, IAllwaysWritableParam
    {
        public ParamPropertyWrapper(string deviceId, int deviceNumber, string paramId, ParamInfos infos, IInstrument owner) : base(deviceId, deviceNumber, paramId, infos, owner)
        {
        }

        public ParamPropertyWrapper(string deviceId, int deviceNumber, string paramId, ParamInfo info, IInstrument owner) : base(deviceId, deviceNumber, paramId, info, owner)
        {
        }

        public double Frequency { get { return 6.0; }}
    }
}
