/*
 * Three bind classes mirror values from a view, a package, a connection or a chromatogram into WPF
 * dependency properties, and each property's change callback hands the new value and a path name
 * to CallChanged from BaseBind. Bind(source) picks the binding by the runtime type of the source:
 * a long path through the view, a short path on the intermediate object, or a direct assignment.
 * Any other source clears all bindings and resets values. Every binding is OneWay, so nothing
 * flows back to the source. ChromatogramBind also calls Subscribe with the current chromatogram
 * after each change and after each Bind.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls
{
    /// <summary>
    /// Follows a single chromatogram; the two path constants are joined, so a view source walks
    /// through its package and then to that package's Chromatogram.
    /// </summary>
    [Localizable(false)]
    public class ChromatogramBind : BaseBind
    {
        /// <summary>
        /// Path from a view through its package to the chromatogram, for example
        /// "ChromatogramPackage.Chromatogram".
        /// </summary>
        public const string ChromatogramPackagePath = ChromatogramPackageBind.ChromatogramPackagePath + "." + ChromatogramPath;
        /// <summary>
        /// This string is both the binding path on a package and the name passed to CallChanged, so
        /// listeners see "Chromatogram" whichever source kind was bound.
        /// </summary>
        public const string ChromatogramPath = "Chromatogram";
        public const string Chromatogram_Purpose = "Purpose";
        /// <summary>
        /// The default is null, and WPF calls ChromatogramChanged only when the effective value
        /// really changes, so assigning the same chromatogram again raises nothing.
        /// </summary>
        public static readonly DependencyProperty ChromatogramProperty =
            DependencyProperty.Register("Chromatogram", typeof (Welnovel.Chromatogram.Model.Chromatogram), typeof (ChromatogramBind),
                new PropertyMetadata(null, ChromatogramChanged));

        private static void ChromatogramChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property is registered with ChromatogramBind as owner, so
            // the callback only runs on instances of this type.
            var instance = (ChromatogramBind) d;
            // NewValue can be null, for example after Bind received an unknown source, so
            // CallChanged receives null in that case.
            instance.CallChanged(e.NewValue, ChromatogramPath);
            // Changed is raised before the new chromatogram is subscribed, so a handler that reads
            // properties right away sees no forwarded changes yet.
            instance.Subscribe(instance.Chromatogram);
        }

        /// <summary>
        /// Bind fills this through a binding or a direct set; setting it in code while a OneWay
        /// binding is active replaces that binding with the local value.
        /// </summary>
        public Welnovel.Chromatogram.Model.Chromatogram Chromatogram
        {
            get { return (Welnovel.Chromatogram.Model.Chromatogram) GetValue(ChromatogramProperty); }
            set { SetValue(ChromatogramProperty, value); }
        }

        /// <summary>
        /// The branches are tried in order, so a source matching several types takes the first. A
        /// package binds the short path "Chromatogram". A chromatogram is stored directly with no
        /// binding, so it stays until the next Bind.
        /// </summary>
        public override void Bind(object source)
        {
            var _source = source;
            // This accepts any IView, not just IAnalytic31View, and binds through the package
            // path.
            if (_source is IView)
                BindingOperations.SetBinding(this, ChromatogramProperty, new System.Windows.Data.Binding(ChromatogramPackagePath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
            else if (_source is ChromatogramPackage)
                BindingOperations.SetBinding(this, ChromatogramProperty, new System.Windows.Data.Binding(ChromatogramPath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
            else if (_source is Welnovel.Chromatogram.Model.Chromatogram)
                this.Chromatogram = _source as Welnovel.Chromatogram.Model.Chromatogram;
            else
            {
                // ClearAllBindings removes every binding on this object, not only the one on
                // ChromatogramProperty.
                System.Windows.Data.BindingOperations.ClearAllBindings(this);
                // If a chromatogram was set, going to null raises ChromatogramChanged, so
                // listeners are told and Subscribe runs with null.
                this.Chromatogram = null;
            }
            // Subscribing again here covers the case where Bind sets the same chromatogram and the
            // change callback does not run.
            Subscribe(Chromatogram);
        }
    }

    /// <summary>
    /// Mirrors five status values of a connection; each has a long path for view sources and a
    /// short path for connection sources.
    /// </summary>
    [Localizable( false )]
    public class PanelBind : BaseBind
    {
        /// <summary>
        /// The view paths reach into ActiveConnection, so the values follow whichever connection is
        /// active; the short paths are used when a connection is bound directly.
        /// </summary>
        public const string Analytic31ViewInRecordPath = "ActiveConnection." + InRecordPath;
        public const string InRecordPath = "InRecord";
        public const string Analytic31ViewStagePath = "ActiveConnection." + StagePath;
        public const string StagePath = "Stage";
        public const string Analytic31ViewStageTimePath = "ActiveConnection." + StageTimePath;
        public const string StageTimePath = "StageTime";
        /// <summary>
        /// The AnalyseTime and AnalyseDuration view constants drop "View" from their names but are
        /// built the same way, prefixing "ActiveConnection.".
        /// </summary>
        public const string Analytic31AnalyseTimePath = "ActiveConnection." + AnalyseTimePath;
        public const string AnalyseTimePath = "AnalyseTime";
        public const string Analytic31AnalyseDurationPath = "ActiveConnection." + AnalyseDurationPath;
        public const string AnalyseDurationPath = "AnalyseDuration";

        /// <summary>
        /// The default PanelStage.Null is the same value the reset branch of Bind assigns, so a
        /// cleared bind and a fresh one report the same stage.
        /// </summary>
        public static readonly DependencyProperty StageProperty =
            DependencyProperty.Register("Stage", typeof (Welnovel.Analytic31.CommonClasses.Connection.PanelStage), typeof (PanelBind),
                                        new PropertyMetadata( Analytic31.CommonClasses.Connection.PanelStage.Null, StageChanged));

        private static void StageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (PanelBind)d;
            // Each callback passes the short path constant, never the view path, so a listener
            // reading "Stage" works for view and connection sources alike.
            instance.CallChanged(e.NewValue, StagePath );
        }

        public Welnovel.Analytic31.CommonClasses.Connection.PanelStage Stage
        {
            get { return (Welnovel.Analytic31.CommonClasses.Connection.PanelStage) GetValue(StageProperty); }
            set { SetValue(StageProperty, value); }
        }

        /// <summary>
        /// The default false matches the value Bind assigns when the source is neither a view nor a
        /// connection.
        /// </summary>
        public static readonly DependencyProperty InRecordProperty =
            DependencyProperty.Register("InRecord", typeof (bool), typeof (PanelBind),
                                        new PropertyMetadata( false, InRecordChanged));

        private static void InRecordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (PanelBind)d;
            instance.CallChanged(e.NewValue, InRecordPath);
        }

        public bool InRecord
        {
            get { return (bool) GetValue(InRecordProperty); }
            set { SetValue(InRecordProperty, value); }
        }

        /// <summary>
        /// The default is 0.0 but the reset assigns NaN, so the first reset of a fresh instance
        /// raises StageTimeChanged. Boxed NaN values compare equal, so a second reset raises
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty StageTimeProperty =
            DependencyProperty.Register("StageTime", typeof (double), typeof (PanelBind),
                                        new PropertyMetadata(0.0, StageTimeChanged));

        private static void StageTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (PanelBind)d;
            instance.CallChanged(e.NewValue, StageTimePath);
        }

        public double StageTime
        {
            get { return (double) GetValue(StageTimeProperty); }
            set { SetValue(StageTimeProperty, value); }
        }


        public static readonly DependencyProperty AnalyseTimeProperty =
            DependencyProperty.Register("AnalyseTime", typeof (double), typeof (PanelBind),
                                        new PropertyMetadata(0.0, AnalyseTimeChanged));

        private static void AnalyseTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (PanelBind)d;
            instance.CallChanged(e.NewValue, AnalyseTimePath);
        }

        public double AnalyseTime
        {
            get { return (double) GetValue(AnalyseTimeProperty); }
            set { SetValue(AnalyseTimeProperty, value); }
        }

        public static readonly DependencyProperty AnalyseDurationProperty =
            DependencyProperty.Register("AnalyseDuration", typeof (double), typeof (PanelBind),
                                        new PropertyMetadata(0.0, AnalyseDurationChanged));

        private static void AnalyseDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (PanelBind)d;
            instance.CallChanged(e.NewValue, AnalyseDurationPath);
        }

        public double AnalyseDuration
        {
            get { return (double) GetValue(AnalyseDurationProperty); }
            set { SetValue(AnalyseDurationProperty, value); }
        }

        /// <summary>
        /// Binds all five connection values from a view or from a connection; any other source
        /// clears the bindings and resets the values.
        /// </summary>
        public override void Bind(object source)
        {
            var _source = source;
            if (_source is IAnalytic31View)
            {
                // These five bindings resolve ActiveConnection on the view, so a null active
                // connection leaves each path unresolved rather than failing Bind.
                BindingOperations.SetBinding(this, InRecordProperty, new System.Windows.Data.Binding(Analytic31ViewInRecordPath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
                BindingOperations.SetBinding(this, StageProperty, new System.Windows.Data.Binding(Analytic31ViewStagePath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
                BindingOperations.SetBinding(this, StageTimeProperty, new System.Windows.Data.Binding(Analytic31ViewStageTimePath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
                BindingOperations.SetBinding(this, AnalyseTimeProperty, new System.Windows.Data.Binding(Analytic31AnalyseTimePath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
                BindingOperations.SetBinding(this, AnalyseDurationProperty, new System.Windows.Data.Binding(Analytic31AnalyseDurationPath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
            }
            else if (_source is Analytic31.CommonClasses.Connection.IConnection)
            {
                // When a connection is bound directly, the values stay tied to it even if the view
                // later makes another connection active.
                BindingOperations.SetBinding(this, InRecordProperty, new System.Windows.Data.Binding(InRecordPath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
                BindingOperations.SetBinding(this, StageProperty, new System.Windows.Data.Binding(StagePath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
                BindingOperations.SetBinding(this, StageTimeProperty, new System.Windows.Data.Binding(StageTimePath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
                BindingOperations.SetBinding(this, AnalyseTimeProperty, new System.Windows.Data.Binding(AnalyseTimePath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
                BindingOperations.SetBinding(this, AnalyseDurationProperty, new System.Windows.Data.Binding(AnalyseDurationPath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
            }
            else
            {
                // The bindings are removed before the local values are assigned, so no pending
                // binding update can overwrite them.
                System.Windows.Data.BindingOperations.ClearAllBindings(this);
                this.InRecord = false;
                this.Stage = CommonClasses.Connection.PanelStage.Null;
                // StageTime is reset to NaN rather than its 0.0 default, while AnalyseTime and
                // AnalyseDuration keep their last values.
                this.StageTime = double.NaN;
            }
        }
    }
    
    /// <summary>
    /// Exposes only the view's sync flag; every other source, including a connection or null,
    /// clears it.
    /// </summary>
    public class ViewBind : BaseBind
    {
        public const string IsSyncWithActiveConnectionPath = "IsSyncWithActiveConnection";
        /// <summary>
        /// Registered with default false, the same value the reset branch assigns, so resetting a
        /// fresh instance raises no change.
        /// </summary>
        public static readonly DependencyProperty IsSyncWithActiveConnectionProperty =
            DependencyProperty.Register("IsSyncWithActiveConnection", typeof (bool), typeof (ViewBind),
                                        new PropertyMetadata(false, IsSyncWithActiveConnectionChanged));

        /// <summary>
        /// The path constant doubles as the name passed to CallChanged, as in the other binds.
        /// </summary>
        private static void IsSyncWithActiveConnectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (ViewBind) d;
            instance.CallChanged(e.NewValue, IsSyncWithActiveConnectionPath);
        }

        public bool IsSyncWithActiveConnection
        {
            get { return (bool) GetValue(IsSyncWithActiveConnectionProperty); }
            set { SetValue(IsSyncWithActiveConnectionProperty, value); }
        }

        public override void Bind(object source)
        {
            var _source = source;
            // The binding reads the flag directly on the view, with no ActiveConnection prefix,
            // because the flag belongs to the view itself.
            if ( _source is IAnalytic31View)
                BindingOperations.SetBinding( this, IsSyncWithActiveConnectionProperty, new System.Windows.Data.Binding(IsSyncWithActiveConnectionPath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay } );
            else
            {
                // Unlike PanelBind, this bind does not accept a connection source, so passing one
                // lands here and drops any earlier view binding.
                System.Windows.Data.BindingOperations.ClearAllBindings( this );
                // Without a view, the sync flag goes back to false, matching its default.
                this.IsSyncWithActiveConnection = false;
            }
        }
    }
}
