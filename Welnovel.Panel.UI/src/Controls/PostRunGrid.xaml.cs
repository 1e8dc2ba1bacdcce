/*
 * Shows parameters in GrdParams, admitting through Filter only those that have a tag, the PostRun
 * category and approval from FilterEx. IsAnyParam latches true when any item passes, and Refresh
 * clears it before refreshing the grid. IsSeparatedMode switches the grid's group expanders
 * between static and default behavior and refreshes the grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Behaviors;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Interaction logic for PostRunGrid.xaml
    /// </summary>
    public partial class PostRunGrid : UserControl
    {
        public static readonly DependencyProperty IsAnyParamProperty =
            DependencyProperty.Register("IsAnyParam", typeof (bool), typeof (PostRunGrid),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty IsSeparatedModeProperty =
            DependencyProperty.Register("IsSeparatedMode", typeof (bool), typeof (PostRunGrid),
                                        new FrameworkPropertyMetadata(false,
                                                                      IsSeparatedModeChanged));

        public PostRunGrid()
        {
            InitializeComponent();
        }

        public bool IsAnyParam
        {
            get { return (bool) GetValue(IsAnyParamProperty); }
            private set { SetValue(IsAnyParamProperty, value); }
        }

        private bool Filter(object obj)
        {
            var param = obj as Param;
            // The && chain short-circuits, so null or untagged items are rejected before FilterEx
            // is called and subscribers only ever see tagged Params.
            var result = param != null && param.Tag != null && RaiseFilterEx(param) &&
                         param.Info.Category.HasFlag(ParamCategory.PostRun);
            if (result)
            {
                IsAnyParam = true;
            }
            return result;
        }

        public event Func<Param, bool> FilterEx;

        /// <summary>
        /// With no subscribers everything passes; with several, a multicast Func returns only the
        /// last handler's result.
        /// </summary>
        protected virtual bool RaiseFilterEx(Param arg)
        {
            return FilterEx == null || FilterEx(arg);
        }

        private static void IsSeparatedModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as PostRunGrid;
            if (control == null) return;

            // A non-bool value falls back to Default, just as false does.
            control.GrdParams.GroupBehavior = e.NewValue is bool && (bool) e.NewValue ? ExpanderBehavior.Static : ExpanderBehavior.Default;
            control.GrdParams.Refresh();
        }


        public bool IsSeparatedMode
        {
            get { return (bool) GetValue(IsSeparatedModeProperty); }
            set { SetValue(IsSeparatedModeProperty, value); }
        }

        public void Refresh()
        {
            // Filter only ever sets the flag to true, so clearing it here is the only way it
            // returns to false.
            IsAnyParam = false;
            GrdParams.Refresh();
        }
    }
}
