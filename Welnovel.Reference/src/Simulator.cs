/*
 * Fills reference data with generated sample content and serializes it. The parameterless Run
 * creates a ReferenceManager and, for each of count references, fills the package through the
 * other overloads and then serializes it under its name. Each overload clears its target first and
 * adds count items named from prefix and an index. Each component gets count names and count
 * temperature points, and each package gets count tables.
 */
using System.Collections.Generic;
using Welnovel.Reference.Helpers;

namespace Welnovel.Reference
{
    public static class Simulator
    {
        public static void Run(ICollection<string> names, string prefix = "", int count = 5)
        {
            names.Clear();
            for (int j = 0; j < count; j++)
            {
                names.Add(prefix + "Synonym[" + j + "]");
            }
        }

        public static void Run(ICollection<Temperature2CompressFactor> collection, string prefix = "", int count = 5)
        {
            collection.Clear();
            for (int j = 0; j < count; j++)
            {
                // Temperature and factor both equal the index, e.g. 0 to 4 for the default count.
                collection.Add(new Temperature2CompressFactor {Temperature = j, CompressFactor = j});
            }
        }

        public static void Run(ICollection<Component> components, string prefix = "", int count = 5)
        {
            components.Clear();
            for (int j = 0; j < count; j++)
            {
                var component = new Component
                {
                    Name = prefix + "Component[" + j + "]",
                    Image = new byte[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 0}
                };
                Run(component.Names, prefix, count);
                Run(component.Temperatures2CompressFactors, prefix, count);
                components.Add(component);
            }
        }

        public static void Run(TabRows table, string prefix = "", int count = 5)
        {
            table.Clear();
            // Column names are the prefix followed by 1, 2 and 3, e.g. "T1", "T2", "T3" for prefix
            // "T".
            table.ColNames = new TabRow(new[] {prefix + 1, prefix + 2, prefix + 3});
            for (int j = 0; j < count; j++)
            {
                // Each data row is added from ColNames, so with the default count the table gets
                // five rows holding the three column names.
                table.Add(table.ColNames);
            }
        }

        public static void Run(ReferencePackage package, string prefix = "", int count = 5)
        {
            Run(package.Components, prefix, count);

            for (int j = 0; j < count; j++)
            {
                // Tables are named Table[0] through Table[count-1] after the prefix.
                Run(package.GetTable(prefix + "Table[" + j + "]", null), prefix, count);
            }
        }

        public static void Run(string prefix = "", int count = 5)
        {
            var rm = new ReferenceManager(null);
            for (int j = 0; j < count; j++)
            {
                string name = prefix + "Reference[" + j + "]";
                // References are named Reference[0] through Reference[count-1] after the prefix,
                // and each package is filled before it is serialized.
                ReferencePackage reference = rm.GetReference(name);

                Run(reference, prefix, count);

                rm.SerializeReference(name, reference);
            }
        }
    }
}
