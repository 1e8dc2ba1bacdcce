using System;
using System.Collections.Generic;

namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
    /// <summary>
    /// Contract for adding, releasing and type-filtered querying of GraphBase instances, plus a
    /// NeedRecompose event.
    /// </summary>
    public interface IGraphManager
    {
        IEnumerable<T> GetAllGraphs<T>(Predicate<T> filter) where T : GraphBase;

        void ReleaseGraph(GraphBase graph);

        void AddGraph(GraphBase graph);

        event Action NeedRecompose;
    }
}
