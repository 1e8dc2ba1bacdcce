/*
 * Classifies a passport field as static, user-defined, dynamic or global, with matching Russian
 * display Descriptions.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public enum PassportFieldType
    {
        [Description("Статическое")]
        Fixed,
        [Description("Пользовательское")]
        UserField,
        [Description("Динамическое")]
        FixedDynamic,
        [Description("Глобальное")]
        FixedGlobal
    }
}
