/*
 * Drives a connector control that reports its anchor point in channel panel coordinates and lets
 * the user start a connection in edit mode. After each layout pass it raises a ConnectionPoint
 * change, so bindings reread the point when the control moves or resizes. A mouse press hands the
 * connector to the main panel found by ChannelPanel.GetMain, but only while that panel is in edit
 * mode.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Mnemo
{
	/// <summary>
	/// Логика взаимодействия для MnemoConnector.xaml
	/// </summary>
	public partial class MnemoConnector : INotifyPropertyChanged
	{
		public static DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(ConnectorOrientation), typeof(MnemoConnector),
			new FrameworkPropertyMetadata(ConnectorOrientation.Left, OrientationChanged));

		/// <summary>
		/// New connectors take the line brush shared by ChannelPanel unless Fill is set.
		/// </summary>
		public static DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(MnemoConnector),
			new FrameworkPropertyMetadata(ChannelPanel.ConnectionLineBrush));

		private bool _isWaitingForConnect;
		public MnemoConnector()
		{
			InitializeComponent();
		}

		/// <summary>
		/// ConnectionPoint is computed rather than stored, so raising the change here is how
		/// bindings learn that it may have moved.
		/// </summary>
		private void UserControlLayoutUpdated(object sender, EventArgs e)
		{
			InvokePropertyChanged("ConnectionPoint");
		}

		public Point ConnectionPoint
		{
			get
			{
				// The anchor sits 7.5 units in from the edge the connector faces, centered on the
				// other axis; a 30x20 connector facing Right gives (22.5, 10) before conversion.
				// An orientation outside the four cases keeps (0,0).
				var connectionPoint = new Point();
				switch (Orientation)
				{
					case ConnectorOrientation.Left:
						connectionPoint = new Point(7.5, Height / 2);
						break;
					case ConnectorOrientation.Top:
						connectionPoint = new Point(Width / 2, 7.5);
						break;
					case ConnectorOrientation.Right:
						connectionPoint = new Point(Width - 7.5, Height / 2);
						break;
					case ConnectorOrientation.Bottom:
						connectionPoint = new Point(Width / 2, Height - 7.5);
						break;
				}
				return ChannelPanel.GetPosition(this, connectionPoint);
			}
		}

		public Brush Fill
		{
			get { return (Brush)GetValue(FillProperty); }
			set { SetValue(FillProperty, value); }
		}

		private static void OrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{

		}

		public ConnectorOrientation Orientation
		{
			get { return (ConnectorOrientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		public bool IsWaitingForConnect
		{
			get { return _isWaitingForConnect; }
			set
			{
				_isWaitingForConnect = value;
				InvokePropertyChanged("IsWaitingForConnect");
			}
		}

		#region Implementation of INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		private void InvokePropertyChanged(string property)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged.Invoke(this, new PropertyChangedEventArgs(property));
			}
		}

		#endregion

		private void ConnectorMouseDown(object sender, MouseButtonEventArgs e)
		{
			var main = ChannelPanel.GetMain(this);
			if (!main.IsEditMode) return;
			main.AddConnectionPoint(sender as MnemoConnector, "");
		}

	}
}
