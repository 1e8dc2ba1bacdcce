/*
 * Shows two spectra stacked for comparison. The upper plot holds the active triangle's masses and
 * abundances with its info text; the lower plot holds the library spectrum and structure picture
 * of the selected NIST component. Property-change handlers collect data on the calling thread and
 * queue the drawing on AsyncRuner instances. The last arrays drawn are kept in RenderData, so a
 * settings change can redraw both plots without fetching data again. SynchroGraphSettings must be
 * assigned and SetupMinMax called before points are drawn, because drawing reads the settings and
 * the mass range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls;
using Welnovel.UI.Chart;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    /// <summary>
    /// Interaction logic for SynchroGraph.xaml
    /// </summary>
    public partial class SynchroGraph : UserControl, IDisposable
    {
        private readonly RenderData _renderData;
        /// <summary>
        /// After every clear, two transparent points sit 10 units outside the mass range so the
        /// axis spans it even when empty; a range of 50 to 500 gives points at 40 and 510.
        /// </summary>
        private readonly List<LabeledPoint> _fakePoints = new List<LabeledPoint>();
        [Localizable( false )]
        public static readonly DependencyProperty ActiveTriangleProperty;

        /// <summary>
        /// One runner handles the full redraw after settings changes, and the other two handle
        /// upper-plot and lower-plot updates, so each kind of update is queued separately.
        /// </summary>
        private readonly AsyncRuner _asyncRuner;
        private readonly AsyncRuner _asyncRunerUp;
        private readonly AsyncRuner _asyncRunerDown;

        private SynchroGraphSettings _synchroGraphSettings;
        private double _startMass;
        private double _endMass;
        [Localizable( false )]
        public static readonly DependencyProperty SelectedNISTComponentProperty;

        /// <summary>
        /// Registers both dependency properties; their change callbacks forward to the instance
        /// handlers below.
        /// </summary>
        static SynchroGraph()
        {
            ActiveTriangleProperty = DependencyProperty.Register( "ActiveTriangle", typeof( Triangle ), typeof( SynchroGraph ), new PropertyMetadata( null, ActiveTriangleChanged ) );

            SelectedNISTComponentProperty = DependencyProperty.Register( "SelectedNISTComponent", typeof( NISTWrapper ), typeof( SynchroGraph ), new PropertyMetadata( null, SelectedNISTComponentChanged ) );
        }

        public SynchroGraph()
        {
            InitializeComponent();

            CreateCommands();

            _renderData = new RenderData();

            _asyncRuner = new AsyncRuner( ReRender, true, 100 );
            _asyncRunerUp = new AsyncRuner( ExecuteAction, true, 100 );
            _asyncRunerDown = new AsyncRuner( ExecuteAction, true, 100 );
        }

        private static void ActiveTriangleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( SynchroGraph )d ).OnActiveTriangleChanged();
        }

        public Triangle ActiveTriangle
        {
            get { return ( Triangle )GetValue( ActiveTriangleProperty ); }
            set { SetValue( ActiveTriangleProperty, value ); }
        }

        /// <summary>
        /// Reads the triangle on the calling thread and queues only the drawing. A null triangle
        /// passes null info and arrays, which clears the upper plot.
        /// </summary>
        private void OnActiveTriangleChanged()
        {
            Triangle triangle = ActiveTriangle;

            SpectrResultInfo info = null;

            uint[] x = null;
            uint[] y = null;
            if ( triangle != null )
            {
                info = triangle.Info;

                x = triangle.Masses;
                y = triangle.Abound;
            }

            // The cast gives the lambda the Action type that ExecuteAction looks for with its
            // as-cast.
            _asyncRunerUp.AsyncExecute( ( Action )( () =>
            {
                SetInfo( info );
                SetUpPoints( x, y );
            } ) );
        }

        private static void SelectedNISTComponentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( SynchroGraph )d ).OnSelectedNISTComponentChanged();
        }

        public NISTWrapper SelectedNISTComponent
        {
            get { return ( NISTWrapper )GetValue( SelectedNISTComponentProperty ); }
            set { SetValue( SelectedNISTComponentProperty, value ); }
        }

        /// <summary>
        /// Uses the library spectrum only when the lookup succeeded, but fetches the picture for
        /// any non-null component, so a picture can appear beside an empty lower plot.
        /// </summary>
        private void OnSelectedNISTComponentChanged()
        {
            NISTWrapper wrapper = SelectedNISTComponent;
            uint[] x = null;
            uint[] y = null;
            NISTPicture pic = null;
            if ( wrapper != null )
            {
                NISTComponent component = wrapper.Component;
                if ( component != null )
                {
                    NISTFoundSpectr spectr = Welnovel.Analytic31.CommonClasses.Common.GetLibrarySpectr( component.ID );
                    if ( spectr != null && spectr.IsSucceded )
                    {
                        x = spectr.mass;
                        y = spectr.abund;
                    }
                    pic = Welnovel.Analytic31.CommonClasses.Common.GetNISTPicture( component );
                }
            }

            _asyncRunerDown.AsyncExecute( ( Action )( () =>
            {             
                SetDownPoints( x, y );
                SetPicture( pic == null ? null : pic.Bitmap );

            } ) );
        }

        /// <summary>
        /// Shared callback for the upper and lower runners: values that are not an Action are
        /// ignored, and exceptions are logged instead of propagating out of the runner.
        /// </summary>
        private void ExecuteAction( object value )
        {
            try
            {
                Action act = value as Action;
                if ( act != null )
                {
                    act();
                }
            }
            catch ( Exception ex )
            {
                StaticLog.Log( ex, false );
            }
        }

        /// <summary>
        /// Ignores its argument and redraws both plots from the stored arrays with the current
        /// settings colours.
        /// </summary>
        private void ReRender( object value )
        {
            SetUpPoints( _renderData.X, _renderData.Y );
            SetDownPoints( _renderData.Lx, _renderData.Ly );
        }

        public SynchroGraphSettings SynchroGraphSettings
        {
            get { return _synchroGraphSettings; }
            // Unsubscribing before subscribing leaves exactly one handler when the same settings
            // object is assigned again.
            set
            {
                _synchroGraphSettings = value;
                _synchroGraphSettings.PropertyChanged -= SynchroGraphSettingsPropertyChanged;
                _synchroGraphSettings.PropertyChanged += SynchroGraphSettingsPropertyChanged;
            }
        }

        /// <summary>
        /// Any settings property change queues a full redraw; null is passed because ReRender
        /// ignores its argument.
        /// </summary>
        private void SynchroGraphSettingsPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            _asyncRuner.AsyncExecute( null );
        }

        /// <summary>
        /// Stores the arrays before drawing so a later ReRender can repeat this plot.
        /// </summary>
        public void SetUpPoints( uint[] x, uint[] y )
        {
            _renderData.X = x;
            _renderData.Y = y;

            SynchroGraphSettings settings = SynchroGraphSettings;
            SetPoints( _upGraph, x, y, settings.SpectrLineColor, settings.LabelColor );
        }

        public void SetDownPoints( uint[] x, uint[] y )
        {
            _renderData.Lx = x;
            _renderData.Ly = y;

            SynchroGraphSettings settings = SynchroGraphSettings;
            SetPoints( _downGraph, x, y, settings.LibrarySpectrLineColor, settings.LabelColor );
        }

        /// <summary>
        /// Clears first so earlier lines do not remain; the helper then draws within the range set
        /// by SetupMinMax.
        /// </summary>
        private void SetPoints( PointsPlot graph, uint[] x, uint[] y, Color lineColor, Color labelColor )
        {
            Clear( graph );

            SpectrGraphHelper.SetPoints( graph, SynchroGraphSettings, _startMass, _endMass, x, y, lineColor, labelColor );
        }

        /// <summary>
        /// Also drops the stored data, so a later settings change redraws empty plots instead of
        /// restoring the old spectra.
        /// </summary>
        public void Clear()
        {
            _renderData.Clear();
            img.Source = null;
            Clear( _upGraph );
            Clear( _downGraph );
        }

        private void Clear( PointsPlot graph )
        {
            graph.Clear();
            graph.AddPoints( _fakePoints, Colors.Transparent, false );
        }

        /// <summary>
        /// Replaces the stored range and the two padding points; plots drawn earlier keep the old
        /// padding until they are next cleared.
        /// </summary>
        public void SetupMinMax(double startMass, double endMass )
        {
            _startMass = startMass;
            _endMass = endMass;

			_fakePoints.Clear();
			_fakePoints.Add(Welnovel.Analytic31.UserControls.Classes.Common.CreateLabeledPoint(startMass - 10, 0, null));
			_fakePoints.Add(Welnovel.Analytic31.UserControls.Classes.Common.CreateLabeledPoint(endMass + 10, 0, null));
        }

        /// <summary>
        /// Right button only. The menu is rebuilt on every click, and the upper plot gets an extra
        /// triangle-settings item. The upper copy target carries true as its extra argument and the
        /// lower one carries null.
        /// </summary>
        private void GraphPreviewMouseUp( object sender, MouseButtonEventArgs e )
        {
            if ( e.ChangedButton != MouseButton.Right )
            {
                return;
            }

            bool isUp = sender == _upGraph;
            var par = isUp ? new CopyParam( upGrid, true ) : new CopyParam( downGrid, null );

            var items = new List<Object>();

            if ( isUp )
            {
                items.Add( Analytic31Commands.GetCommand( Analytic31CommandType.SettingsSelectedTriangleType ) );
            }

            items.Add( new CommandWithParam( CopyToClipboard, par ) );
            items.Add( new CommandWithParam( CopyToClipboardExcel, par ) );
            items.Add( new CommandWithParam( Analytic31Commands.GetCommand( Analytic31CommandType.ShowSettingsWindow ), SettingsIds.SynchroGraph, Properties.Resources.SynchroGraph_Graph_PreviewMouseUp_Настройка_синхронного_графика ) );

            var menu = UserControlClasses.CreateContextMenu(null, items.ToArray());

            ( ( PointsPlot )sender ).ContextMenu = menu;
            menu.IsOpen = true;
        }

        public void SetPicture( System.Drawing.Bitmap bitmap )
        {
            img.Source = GuiUtils.BitmapToImageSource( bitmap );
        }

        public void SetInfo( SpectrResultInfo info )
        {
            txtInfo.Text = SpectrResultInfo.GetText( info );
        }

        /// <summary>
        /// Detaches from the settings object and disposes all three runners; it requires
        /// SynchroGraphSettings to have been assigned.
        /// </summary>
        public void Dispose()
        {
            _synchroGraphSettings.PropertyChanged -= SynchroGraphSettingsPropertyChanged;

            _asyncRuner.Dispose();
            _asyncRunerDown.Dispose();
            _asyncRunerUp.Dispose();
        }

        /// <summary>
        /// Both copy commands can always execute; they are created in the constructor, before any
        /// context menu refers to them.
        /// </summary>
        private void CreateCommands()
        {
            CopyToClipboard = Analytic31Command.CreateCommand(
                CopyToClipboardExecuted,
                a => true,
                "CopyIcon", "CopyIcon",
                Properties.Resources.SynchroGraph_CreateCommands_Копировать_изображение_в_буфер_обмена,
                Analytic31CommandType.Common );

            CopyToClipboardExcel = Analytic31Command.CreateCommand(
                CopyToClipboardExcelExecuted,
                a => true,
                "CopyIcon", "CopyIcon",
                Properties.Resources.SynchroGraph_CreateCommands_Копировать_данные_в_буфер_обмена,
                Analytic31CommandType.Common );
        }

        public IAnalytic31Command CopyToClipboard { get; private set; }

        /// <summary>
        /// Anything other than a CopyParam is ignored; the grid is copied with the extra argument,
        /// which is true for the upper plot and null for the lower one.
        /// </summary>
        private void CopyToClipboardExecuted( object o )
        {
            CopyParam param = o as CopyParam;
            if ( param == null )
            {
                return;
            }

            UserControlClasses.CopyToClipboard( param.Control, param.Param );
        }

        public IAnalytic31Command CopyToClipboardExcel { get; private set; }

        /// <summary>
        /// Copies only the grid element; the CopyParam's extra argument is not used here.
        /// </summary>
        private void CopyToClipboardExcelExecuted( object param )
        {
            CopyParam par = param as CopyParam;
            if ( par == null )
            {
                return;
            }

            UserControlClasses.CopyToClipboardExcel( par.Control );
        }
    }

    /// <summary>
    /// Holds the last arrays drawn: X and Y for the upper plot, Lx and Ly for the lower library
    /// plot.
    /// </summary>
    class RenderData
    {
        public uint[] X;
        public uint[] Y;
        public uint[] Lx;
        public uint[] Ly;

        public void Clear()
        {
            X = null;
            Y = null;
            Lx = null;
            Ly = null;
        }
    }

    /// <summary>
    /// Pairs the element to copy with an extra argument passed on to the clipboard helper.
    /// </summary>
    class CopyParam
    {
        public CopyParam( UIElement control, object param )
        {
            Control = control;
            Param = param;
        }

        public UIElement Control { get; private set; }
        public object Param { get; private set; }
    }
}
