using System.ComponentModel;

namespace ImportFromExcel
{
    /// <summary>
    /// Имя параметра
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ParamName
    {
        /// <summary>
        /// Empty is the default and is ignored on import. Each member needs a
        /// ParamName_&lt;member&gt; resource so the converter can show its display text.
        /// </summary>
        Empty = 0,  // Не задано
        Name, // Name
        RetTime, // Retention Time
        Index, // Retention Index
        Group, // Group
        K, // K (calibration)
        Conc, // Concentration value
        MinConc, // Concentration min limit
        MaxConc, // Concentration max limit
        Unit, // Concentration unit
        Multiplier,
        OrdinalNumber, // Порядковый номер компоненты в тесте
        // исходные пользовательские данные
        Value0,
        Value1,
        Value2,
        Value3,
        Value4,
        Value5,
        Value6,
        Value7,
        Value8,
        Value9
    }
}
