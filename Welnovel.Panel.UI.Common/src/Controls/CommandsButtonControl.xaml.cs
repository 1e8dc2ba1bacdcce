/*
 * A WPF control that exposes a Commands array and a Header as bindable dependency properties and
 * reports the chosen ContentCommand to its host. ButtonClick reads the command from the clicked
 * button's DataContext, passes it to the OnCommand callback and then raises Exited.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Common.Controls
{
	public partial class CommandsButtonControl : IHostedContent, IDisposable
	{
		#region DependencyProperties

		public static readonly DependencyProperty CommandsProperty =
			DependencyProperty.Register("Commands", typeof(ContentCommand[]), typeof(CommandsButtonControl), new PropertyMetadata(null));

		public static readonly DependencyProperty HeaderProperty =
			DependencyProperty.Register("Header", typeof(string), typeof(CommandsButtonControl), new PropertyMetadata(null));

		#endregion

		#region Properties

		public ContentCommand[] Commands
		{
			get { return (ContentCommand[])GetValue(CommandsProperty); }
			set{ SetValue(CommandsProperty, value);}
		}

		public string Header
		{
			get { return (string)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		#endregion

		#region Constructor

		public CommandsButtonControl()
		{
			InitializeComponent();
		}

		#endregion

		#region Event Handlers

		private void ButtonClick(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			if (button == null)
				return;

			// Clicks from a button whose DataContext is not a ContentCommand are ignored, so
			// neither OnCommand nor Exited fires.
			var command = button.DataContext as ContentCommand;
			if (command == null)
				return;

			if (OnCommand != null)
				OnCommand(command);

			// Exited is raised only after OnCommand has returned, and it is raised even when no
			// OnCommand callback is set.
			if (Exited != null)
				Exited();
		}

		#endregion

		#region IDisposable
		public void Dispose()
		{
		}
		#endregion

		#region Events
		public event Action Exited;

		#endregion


		public Action<ContentCommand> OnCommand { get; set; }

	}
}
