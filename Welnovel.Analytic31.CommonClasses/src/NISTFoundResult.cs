/*
 * NIST result types: a success flag shared by every result, plus a list of found components.
 */
using System.Collections.Generic;
using Welnovel.A4MSD.SearchResult.Common;

namespace Welnovel.Analytic31.CommonClasses
{
    public class NISTBaseResult
    {
        /// <summary>
        /// Если запрос обработан успешно
        /// </summary>
        public bool IsSucceded { get; set; }
    }

    public class NISTFoundResult : NISTBaseResult
    {
        public NISTFoundResult()
        {
            // Starts empty, so Components is never null after construction, and its setter is
            // private.
            Components = new List<NISTComponent>();
        }

        public List<NISTComponent> Components { get; private set; }
    }
}
