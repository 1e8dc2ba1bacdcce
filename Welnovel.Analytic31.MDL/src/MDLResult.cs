/*
 * Output of one MDL run: an error message, or the list of computed components.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.MDL
{
    public class MDLResult
    {
        public string Error { get; set; }
        /// <summary>
        /// Calculate sets Error only in its early exit, where Components stays null.
        /// </summary>
        public bool HaveError
        {
            get { return !string.IsNullOrEmpty(Error); }
        }
        public List<MDLComponent> Components { get; set; }
    }
}
