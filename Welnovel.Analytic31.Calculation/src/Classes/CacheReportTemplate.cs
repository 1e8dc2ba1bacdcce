/*
 * Stands in for a report template. Id and Order come from cached metadata, and the template type
 * named in TypeName is loaded only when Name or a report control is requested.
 */
using System;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public class CacheReportTemplate : CacheBase<IReportTemplate> , IReportTemplate
    {
        private readonly CacheRepTemplate _cache;

        public CacheReportTemplate(string idCalculation, CacheRepTemplate cache)
            : base(cache.FileName)
        {
            _cache = cache;
            IdCalculation = idCalculation;
        }

        protected override void OnInit()
        {
            
        }

        protected override bool Check(Type type)
        {
            return type.FullName == _cache.TypeName;
        }

        public string IdCalculation { get; private set; }
        public string Id { get { return _cache.Id; } }
        public string Name { get { return Instance.Name; } }

        public int Order { get { return _cache.Order; } }

        public IReportControl GetReportControl(ICalculation calculation)
        {
            // A cached calculation is unwrapped so the template receives the loaded calculation
            // rather than this proxy; other calculations pass through as given.
            var cacheCalculation = calculation as CacheCalculation;

            return cacheCalculation == null ? Instance.GetReportControl(calculation) : Instance.GetReportControl(cacheCalculation.Instance);
        }
    }
}
