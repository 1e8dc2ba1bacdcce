/*
 * Keeps one process-wide list of report templates, each tied to a calculation id, and answers
 * lookups against it. RegisterTemplate adds templates and refuses a second template with the same
 * non-empty id. GetTemplates returns a calculation's templates sorted by Order. GetTemplate
 * returns either the template with a given id or, for a null id, the one with the lowest Order.
 * InitProxyClasses gives PropertyEditorProxy two lookups: one lists a calculation's template ids
 * in Order, the other gives a template's name, or null when no template matches.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    using System.Collections.Generic;
    using System.Linq;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Analytic31.Calculation.Properties;
    using Welnovel.Controls.Common.UserControls;

    public static class AllReportTemplates
    {
        private static readonly List<IReportTemplate> List = new List<IReportTemplate>();

        public static void RegisterTemplate(IReportTemplate template)
        {
            // Templates with a null or empty Id skip the duplicate check, so any number of them
            // can be registered.
            if (!string.IsNullOrEmpty(template.Id) &&
                List.Any(a => a.Id == template.Id))
            {
                throw new Analytic31Exception(string.Format(Resources.AllReportTemplates_RegisterTemplate_Шаблон_с_данным_идентификатором_уже_зарегестрирован__0_, template.Id));
            }

            List.Add(template);
        }

        public static List<string> GetTemplatesId(string idCalculation)
        {
            return List.Where(a => a.IdCalculation == idCalculation).Select(a => a.Id).ToList();
        }

        public static List<IReportTemplate> GetTemplates(string idCalculation)
        {
            return List.Where(a => a.IdCalculation == idCalculation)
                       .OrderBy(a => a.Order).ToList();
        }

        public static IReportTemplate GetTemplate(string idCalculation, string id)
        {
            if (id == null)
            {
                IReportTemplate template = null;
                foreach (var reportTemplate in List.Where(a => a.IdCalculation == idCalculation))
                {
                    if (template == null)
                    {
                        template = reportTemplate;
                    }
                    else if (template.Order > reportTemplate.Order)
                    {
                        template = reportTemplate;
                    }
                }
                return template;
            }

            return List.Where(a => a.IdCalculation == idCalculation).FirstOrDefault(a => a.Id == id);
        }

        public static void InitProxyClasses()
        {
            PropertyEditorProxy.SetTemplateSource(calcultionId => GetTemplates(calcultionId).Select(reportTemplate => reportTemplate.Id).ToList(), (calculationId, id) =>
                {
                    var template = GetTemplate(calculationId, id);
                    return template == null ? null : template.Name;
                });
        }
    }
}
