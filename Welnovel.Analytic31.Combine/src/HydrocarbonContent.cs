/*
 * Plain data holders for hydrocarbon content results: a group pairs a name with its own list of
 * items, and each item carries a name, a numeric value, a total flag and a separate output string.
 */
namespace Welnovel.Analytic31.Combine.Calculations {
    using System.Collections.Generic;

    class CurrentAndNextIndex {
        public double Z { get; set; }
        public double Current { get; set; }
        public double Next { get; set; }
    }

    public class HydrocarbonContentItem {
        public string Name { get; set; }
        public double Value { get; set; }
        public bool IsTotal { get; set; }

        public string ValueOutput { get; set; }
    }

    public class HydrocarbonContentGroup {
        public string Name { get; set; }
        public List<HydrocarbonContentItem> Items { get { return _items; } }
        /// <summary>
        /// The list is created once and is readonly, and Items has no setter, so callers add to
        /// this list rather than replace it.
        /// </summary>
        private readonly List<HydrocarbonContentItem> _items = new List<HydrocarbonContentItem>();
    }
}

namespace Welnovel.Analytic31.Combine.Calculations {
    /// <summary>
    /// Вывод значения строки содержания углеводородов (ValueOutput): None - ещё не выведено, Dha заполняет его строкой значения.
    /// </summary>
    public static class HydrocarbonContentItemOutputFormat {
        public const string None = "";
    }
}
