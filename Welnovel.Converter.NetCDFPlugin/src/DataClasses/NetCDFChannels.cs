/*
 * Serves as the channel collection for NetCDF input. It creates NetCDFChannel elements and hands
 * the parent result, such as the open reader, straight through as their source. Writing back is
 * not supported.
 */
using System;
using System.Collections.Generic;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    public class NetCDFChannels : ChannelsBase
    {
        #region Methods

        protected override object SelfToNative(object target, object parentResult)
        {
            throw new NotSupportedException();
        }
        protected override object SelfFromNative(object source, object parentResult)
        {
            return parentResult;
        }

        protected override ElementBase GetNewElement()
        {
           return new NetCDFChannel();
        }

        /// <summary>
        /// Wraps the parent result as the only source in the list.
        /// </summary>
        public override IEnumerable<object> GetSources(object source, object parentResult)
        {
            return new List<object> { parentResult };
        }

        #endregion
    }

}
