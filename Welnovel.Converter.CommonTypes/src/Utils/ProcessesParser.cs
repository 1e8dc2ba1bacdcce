/*
 * Builds a Processes collection from XML. It looks for a direct child named Processes under the
 * given element and turns each child of that into a Process, using its ID, Name and Active
 * attributes. Each child of a process becomes a Param. A null input or a missing Processes child
 * gives an empty collection, never null.
 */
using System.Xml.Linq;

namespace Welnovel.Converter.CommonTypes.Utils
{
    public static class ProcessesParser
    {
        #region Static methods
        public static Processes GetProcesses(XElement processQueueElement)
        {
            var processes = new Processes();
            if (processQueueElement == null)
            {
                return processes;
            }

            var processesElement = processQueueElement.Element("Processes");
            if (processesElement == null)
            {
                return processes;
            }

            // Element names are not checked, so every child element becomes a process and every
            // grandchild becomes a parameter.
            foreach (var processElement in processesElement.Elements())
            {
                var process = new Process();

                var attribute = processElement.Attribute("ID");
                if (attribute != null)
                {
                    process.ID = attribute.Value;
                }

                attribute = processElement.Attribute("Name");
                if (attribute != null)
                {
                    process.Name = attribute.Value;
                }

                attribute = processElement.Attribute("Active");
                if (attribute != null)
                {
                    // Only the exact text "1" gives true; "true" or "0" give false. An absent
                    // attribute leaves the default.
                    process.IsActive = attribute.Value == "1";
                }

                foreach (var paramElement in processElement.Elements())
                {
                    // The element's text, including any nested descendants' text, becomes Value,
                    // while a Value attribute goes to ValueDescription. For example, <Param ID="x"
                    // Value="d">5</Param> yields ID x, Value "5" and ValueDescription "d".
                    var param = new Param
                                    {
                                        Value = paramElement.Value
                                    };

                    attribute = paramElement.Attribute("ID");
                    if (attribute != null)
                    {
                        param.ID = attribute.Value;
                    }

                    attribute = paramElement.Attribute("Name");
                    if (attribute != null)
                    {
                        param.Name = attribute.Value;
                    }

                    attribute = paramElement.Attribute("Value");
                    if (attribute != null)
                    {
                        param.ValueDescription = attribute.Value;
                    }

                    process.Add(param);
                }

                processes.Add(process);
            }

            return processes;
        }

        #endregion
    }
}
