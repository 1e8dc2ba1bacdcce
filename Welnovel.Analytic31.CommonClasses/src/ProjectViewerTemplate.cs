/*
 * Project viewer layout: simple or graduation, per its Russian Descriptions.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public enum ProjectViewerTemplate
    {
        [Description("Простой")]
        Normal,
        [Description("Градировка")]
        Graduation
    }
}
