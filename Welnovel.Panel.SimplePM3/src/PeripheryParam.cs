/*
 * Periphery parameters reuse the common Param base unchanged, and both constructors pass their
 * arguments to it in the same order.
 */
using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3
{
	/// <summary>
	/// 周邊參數項目
	/// </summary>
    public class PeripheryParam : Welnovel.Panel.Common.Param
    {
        public PeripheryParam(string deviceId, int deviceNumber, string paramId, 
            ParamInfos infos, Welnovel.Panel.Common.IInstrument owner)
			: base(deviceId, deviceNumber, paramId, infos, owner)
        {
		}

        /// <summary>
        /// Same as the constructor above, but takes a single ParamInfo rather than a ParamInfos
        /// set.
        /// </summary>
        public PeripheryParam(string deviceId, int deviceNumber, string paramId,
			ParamInfo info, Welnovel.Panel.Common.IInstrument owner)
            : base(deviceId, deviceNumber, paramId, info, owner)
        {
        }
    }
}
