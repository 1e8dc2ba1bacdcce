/*
 * Shows the regime parameters of a grid and switches its grouping. The filter keeps a Param only
 * when it has a Tag, an outside FilterEx handler accepts it, and its category includes the Regime
 * flag. IsSeparatedMode picks a grouped or flat layout for GrdParams and refreshes it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Behaviors;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Взаимодействие логики для RegimeGrid.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class RegimeGrid
    {
        public static readonly DependencyProperty IsSeparatedModeProperty = DependencyProperty.Register("IsSeparatedMode", typeof(bool), typeof(RegimeGrid), new FrameworkPropertyMetadata(false, IsSeparatedModeChanged));
        public static readonly DependencyProperty IsDisabledInAnalysisProperty = DependencyProperty.Register("IsDisabledInAnalysis", typeof(bool), typeof(RegimeGrid), new PropertyMetadata(false));

        public RegimeGrid() { InitializeComponent(); }

        /// <summary>
        /// Conditions short-circuit left to right, so FilterEx is asked only about Params that have
        /// a Tag, and the category bit test runs last.
        /// </summary>
        private bool Filter(object obj)
        {
            var arg = obj as Param;
            return (arg != null) 
                && (arg.Tag != null) 
                && RaiseFilterEx(arg) 
                && ((arg.Info.Category & ParamCategory.Regime) == ParamCategory.Regime);
        }

        public event Func<Param, bool> FilterEx;
        /// <summary>
        /// With no subscribers every Param passes. With several, only the last handler's return
        /// value counts, as for any multicast delegate that returns a value.
        /// </summary>
        protected virtual bool RaiseFilterEx(Param arg)
        {
            var handler = FilterEx;
            return handler == null || handler(arg);
        }

        private static void IsSeparatedModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as RegimeGrid;
            if (self == null)
                return;

            // True selects the grouped layout. False, or any non-bool value, selects the flat
            // grid, and the refresh reapplies it.
            self.GrdParams.GroupBehavior = e.NewValue is bool && (bool) e.NewValue ? ExpanderBehavior.AsGroup : ExpanderBehavior.AsGrid;
            self.GrdParams.Refresh();
        }

        public bool IsSeparatedMode { get { return (bool) GetValue(IsSeparatedModeProperty); } set { SetValue(IsSeparatedModeProperty, value); }}
        public bool IsDisabledInAnalysis { get { return (bool) GetValue(IsDisabledInAnalysisProperty); } set { SetValue(IsDisabledInAnalysisProperty, value); }}
    }
}
