/*
 * Loads the list of components of an Analytic 2.x injection. SelfFromNative opens a reader over
 * the injection's components, left-joined to their peaks, and returns it. GetSources wraps that
 * reader so each row yields one component element, created by GetNewElement. Writing is a
 * pass-through that returns parentResult unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    internal class Analytic2Components : ComponentsBase
    {
        private IEnumerable<object> _componentsSource;

        protected override string ClassName
        {
            get
            {
                return "components";
            }
        }

        protected override ElementBase GetNewElement()
        {
            return new Analytic2Component();
        }

        protected override object SelfToNative(object target, object parentResult)
        {
            return parentResult;
        }

        /// <summary>
        /// The reader is registered with Parent as its owner, not with this component list.
        /// </summary>
        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                if (!(source is Analytic2ProjectDataPack))
                {
                    throw new Exception("Source must be the string type. {AA016AF9-1466-4E74-96EE-F8CD4F0FD7EE}");
                }
                return ((Analytic2ProjectDataPack)source).Provider.GetReader(
                        GetQueryString(), Parent,
                        new[] { new FbParameter("@injectionId", ((Analytic2ProjectDataPack)source).InjectionId) });
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{C7F87D14-843B-49C7-8F30-462D6E7DD111}");
            }
            return null;
        }

        /// <summary>
        /// Because of the left join, a component with two peaks appears on two rows, and one with
        /// no peak appears once with a null PeakId.
        /// </summary>
        protected string GetQueryString()
        {
            return
                "Select com.*, com.Id as ComponentId, com.SensorId, p.Id as PeakId from tbl_components com left outer join tbl_peaks p on p.componentid = com.Id where (com.InjectionID = @injectionId)";
        }

        /// <summary>
        /// The first source created is cached, and later calls return it whatever arguments they
        /// pass.
        /// </summary>
        public override IEnumerable<object> GetSources(object source, object parentResult)
        {
            return _componentsSource ?? (_componentsSource = new Analytic2ComponentsSource(source, parentResult));
        }
    }
}
