/*
 * Names the kind of a passport value, each with a Russian display Description. The kinds are auto,
 * none, yes/no, choice, multiline, graduation level, fraction (Double), integer, string,
 * variable-length string, date-time and delta.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public enum PassportValueType
    {
        [Description("Авто")]
        Auto,
        [Description("Нет")]
        None,
        [Description("Да/Нет")]
        Bool,
        [Description("Выбор")]
        Enum,
        [Description("Многострочно")]
        Comment,
        [Description("Градуировка")]
        GradLevel,
        [Description("Дробь")]
        Double,
        [Description("Целое")]
        Int,
        [Description("Строка")]
        String,
        [Description("Строка переменной длины")]
        StoredString,
        [Description("Дата/Время")]
        DateTime,
        [Description("Дельта")]
        DeltaValue
    }
}
