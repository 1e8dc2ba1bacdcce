/*
 * Binds three tests to views: each view model creates one model instance with itself and exposes
 * it through Model, and inherits the rest from QueueViewModel. The report view model also has a
 * command that opens the connected device's test report folder in the shell.
 */
using Welnovel.Msd.AutoTune.Tests;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using System;
using System.IO;
using System.Windows;

namespace Welnovel.Msd.Tuner.TestViews
{
	class CathodeTestViewModel : QueueViewModel
	{
		readonly CathodeTest _model = new CathodeTest();
		public CathodeTest Model { get { return _model; } }

		//------------------------------------------------------------------------------
		public CathodeTestViewModel()
		{
		}
	}

	class SystemTestViewModel : QueueViewModel
	{
		readonly SystemTest _model = new SystemTest();
		public SystemTest Model { get { return _model; } }

		//------------------------------------------------------------------------------
		public SystemTestViewModel()
		{
		}
	}

	class ReportTestViewModel : QueueViewModel
	{
		readonly ReportTest _model = new ReportTest();
		public ReportTest Model { get { return _model; } }

		//------------------------------------------------------------------------------
		public static System.Windows.Input.ICommand Explore
		{
			// A new command is built on every read, and it can run only while Globals.Msd is set,
			// because OnExplore reads the device serial from it.
			get { return new Command(OnExplore, obj => Globals.Msd != null); }
		}

		//------------------------------------------------------------------------------
		private static void OnExplore(object obj)
		{
			var file = AutoTune.ReportStorage.GetReportsPath(Globals.Msd.Connection.Identify.SerialId, "Test");

			try
			{
				// The folder is created first so the shell has a path to open; if either step
				// throws, the message is shown with the path appended.
				if (!Directory.Exists(file)) Directory.CreateDirectory(file);
				System.Diagnostics.Process.Start(file);
			}
			catch (Exception exception)
			{
				Wpf.ShowMessageBox(exception.Message + Environment.NewLine + file, MessageBoxImage.Error, MessageBoxButton.OK);
			}
		}
	}
}
