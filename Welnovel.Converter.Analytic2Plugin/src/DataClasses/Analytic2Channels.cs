/*
 * A collection of channels for one injection. On export it passes the parent pack unchanged to
 * each channel. On import it opens a database reader over the channel view for that injection, and
 * each Analytic2Channel it creates reads its row from that reader.
 */
using System;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    class Analytic2Channels : ChannelsBase
    {
        protected override ElementBase GetNewElement()
        {
            return new Analytic2Channel();
        }

        protected override object SelfToNative(object target, object parentResult)
        {
            // Returning the pack itself lets every channel write under the same injection.
            return parentResult;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                if (!(source is Analytic2ProjectDataPack))
                    throw new Exception("Source must be the string type. {85C5A706-C64E-4A03-8B45-EBC773EBD76E}");

                var injectionId = ((Analytic2ProjectDataPack)source).InjectionId;
                // The reader is registered in the provider with Parent as its owner, so it stays
                // open until that owner's bundles are released or the provider closes.
                return ((Analytic2ProjectDataPack)source).Provider.GetReader(GetQueryString(injectionId), Parent,
                                                                             new FbParameter("@injectionId", injectionId));
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{59A608F6-2B1D-48B1-BAEC-08441E84260A}");
            }
            // null means that no reader could be opened.
            return null;
        }

        /// <summary>Получение строки запроса</summary>
        /// <param name="injectionId">Id инжекции</param>
        protected string GetQueryString(string injectionId)
        {
            // The injection Id reaches the query only through the @injectionId parameter and is
            // never put into the query text.
            return "SELECT * FROM VIEW_Channels WHERE InjectionID = @injectionId";
        }

        public override IEnumerable<object> GetSources(object source, object parentResult)
        {
            return new Analytic2ChannelsSources(source, parentResult);
        }
    }
}
