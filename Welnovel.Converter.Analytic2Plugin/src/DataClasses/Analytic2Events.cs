/*
 * A collection of events for one injection. Export passes the parent pack through to each event.
 * Import opens a reader over Tbl_Events filtered by the injection, and each new Analytic2Event
 * reads its row from it.
 */
using System;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    public class Analytic2Events : EventsBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            return parentResult;
        }

        /// <summary>Инициализация наследуемого класса</summary>
        /// <param name="source">Исходные данные для инициализации</param>
        /// <param name="parentResult">Результат обработки родительского класса</param>
        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                // A source of any other type is logged, and null is returned instead of a reader.
                if (!(source is Analytic2ProjectDataPack))
                    throw new Exception("Source must be the Analytic2ProjectDataPack type. {56BAB9B6-E655-4302-A52F-41464567163A}");

                var injectionId = ((Analytic2ProjectDataPack)source).InjectionId;
                // Parent is recorded as the reader's owner in the provider, which keeps the reader
                // open until that owner is released.
                return ((Analytic2ProjectDataPack)source).Provider.GetReader(GetQueryString(injectionId), Parent,
                                                                             new FbParameter("@injectionId", injectionId));
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{56BAB9B6-E655-4302-A52F-41464567163A}");
            }
            return null;
        }

        /// <summary>Получение строки запроса</summary>
        /// <param name="injectionId">Id инжекции</param>
        protected string GetQueryString(string injectionId)
        {
            // The injection Id reaches the query only through the parameter; the injectionId
            // argument is not used in the text.
            return "SELECT * FROM Tbl_Events WHERE InjectionID = @injectionId";
        }

        protected override ElementBase GetNewElement()
        {
            return new Analytic2Event();
        }

        public override IEnumerable<object> GetSources(object source, object parentResult)
        {
            return new Analytic2ChannelsSources(source, parentResult);
        }
    }
}
