/*
 * Tracks the graphs that share one manager and rebuilds all of them whenever one joins, leaves or
 * changes visibility. Graphs join through the AttachedManager property. Setting it on a graph, or
 * on an ancestor because the value inherits, moves the graph from its old manager to the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
    public class GraphManager : DependencyObject, IGraphManager
    {
        /// <summary>
        /// Registered with GraphBase as owner and the Inherits flag, so descendants pick up the
        /// value; the change callback does the bookkeeping.
        /// </summary>
        public static readonly DependencyProperty AttachedManagerProperty = DependencyProperty.RegisterAttached(
            "AttachedManager", typeof(IGraphManager), typeof(GraphBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits, ManagerChanged));

        /// <summary>
        /// Only GraphBase targets are handled. The old manager releases the graph before the new
        /// one adds it, and a null new value only detaches it.
        /// </summary>
        private static void ManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphBase graph = d as GraphBase;
            if (graph == null) return;
            IGraphManager oldM = e.OldValue as IGraphManager;
            if (oldM != null)
                oldM.ReleaseGraph(graph);
            IGraphManager newM = e.NewValue as IGraphManager;
            if (newM == null)
                return;
            newM.AddGraph(graph);
        }

        public static void SetAttachedManager(UIElement element, IGraphManager value)
        {
            element.SetValue(AttachedManagerProperty, value);
        }

        public static IGraphManager GetAttachedManager(UIElement element)
        {
            return (IGraphManager)element.GetValue(AttachedManagerProperty);
        }


        private readonly List<GraphBase> _graphs = new List<GraphBase>();

        /// <summary>
        /// A null filter yields no graphs. The result is a deferred query over the live list, so it
        /// reflects graphs added or removed before it is enumerated.
        /// </summary>
        IEnumerable<T> IGraphManager.GetAllGraphs<T>(Predicate<T> filter)
        {
            return _graphs.OfType<T>().Where(g => filter != null && filter(g));
        }

        public event Action NeedRecompose;

        void IGraphManager.ReleaseGraph(GraphBase graph)
        {
            _graphs.Remove(graph);
            graph.IsVisibleChanged -=GraphVisibleChanged;
            Invalidate();
        }

        /// <summary>
        /// List.Add accepts duplicates, so adding the same graph twice also subscribes its handler
        /// twice.
        /// </summary>
        void IGraphManager.AddGraph(GraphBase graph)
        {
            _graphs.Add(graph);
            graph.IsVisibleChanged += GraphVisibleChanged;
            Invalidate();
        }

        

        /// <summary>
        /// NeedRecompose subscribers run before the graphs are rebuilt.
        /// </summary>
        private void GraphVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(NeedRecompose!=null)
                NeedRecompose();
            Invalidate();
        }

        private void Invalidate()
        {
            All(g => g.Rebuild());
        }

        private void All(Action<GraphBase> action)
        {
            foreach (var graphBase in _graphs)
            {
                action(graphBase);
            }
        }

    }
}
