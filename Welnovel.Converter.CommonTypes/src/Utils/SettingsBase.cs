/*
 * Models settings as processes, each a list of parameters with ID and value, and adds string
 * indexers that find a process or a parameter by its ID.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Welnovel.Converter.CommonTypes.Utils
{
    [DebuggerDisplay("{ID} = {Value}")]
    public class Param
    {
        public string ID { get; set; }
        public string Value { get; set; }
        public string Name { get; set; }
        public string ValueDescription { get; set; }
    }

    [DebuggerDisplay("Process - {ID} - {Name}")]
    public class Process : List<Param>
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Returns the first parameter whose ID equals index exactly (case-sensitive), or null when
        /// none matches. The inherited int indexer still reads by position.
        /// </summary>
        public new Param this[string index]
        {
            get
            {
                return this.FirstOrDefault(param => param.ID == index);
            }
        }
    }

    public class Processes : List<Process>
    {
        /// <summary>
        /// Same lookup as in Process: the first process with a matching ID, or null.
        /// </summary>
        public new Process this[string index]
        {
            get
            {
                return this.FirstOrDefault(process => process.ID == index);
            }
        }
    }
}
