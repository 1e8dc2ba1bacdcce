/*
 * Groups Params into ChannelParams keyed by channel id, which is the ParamId with the type name
 * removed. UpdateParams tests each param against every ChannelParamType. The indexer returns the
 * group for a ParamId, falls back to the "" group, and otherwise gives a new empty group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.Analysing
{
	public class SeparatedChannelsParams
	{
		public SeparatedChannelsParams()
		{
		}

		

		public void UpdateParams(Param param)
		{
			// A param whose id matches several type names is added under each of them.
			foreach (ChannelParamType paramType in Enum.GetValues(typeof (ChannelParamType)).OfType<ChannelParamType>())
			{
				TryAddParam(param, paramType);
			}
		}

		private void TryAddParam(Param param, ChannelParamType paramType)
		{
			var pat = Convert.ToString(paramType, CultureInfo.InvariantCulture) ?? "";

			var channelId = param.Id.ParamId.Replace(pat, "");
			// Example: ParamId "XFreq" with type Freq ends in "Freq" and joins group "X". Type M
			// matches only a ParamId of exactly "M", so the marker lands in the "" group that the
			// indexer falls back to.
			if ((param.Id.ParamId.EndsWith(pat) && paramType != ChannelParamType.M) || (paramType == ChannelParamType.M && param.Id.ParamId == paramType.ToString()))
			{
				ChannelParams container;
				_channelParams.TryGetValue(channelId, out container);
				if (container == null)
					container = _channelParams[channelId] = new ChannelParams();
				container.UpdateParams(param, paramType);
			}
		}

		public ChannelParams this[Param param]
		{
			get
			{
				ChannelParams channelParams;
				if (_channelParams.TryGetValue(param.Id.ParamId, out channelParams))
					return channelParams;
				// The new ChannelParams is not stored; it reads Frequency as NaN, other values as
				// 0, and Marker as true.
				return _channelParams.TryGetValue(string.Empty, out channelParams) ? channelParams : new ChannelParams();
			}
		}

		private readonly Dictionary<string, ChannelParams> _channelParams =
			new Dictionary<string, ChannelParams>();
	}
}
