/*
 * Holds the panel's shared commands as one static class, each created on first read of its
 * property and cached so every binding gets the same instance. The navigation commands all go
 * through a single NavigationServiceDummy that SetNavigationService installs, so they stay
 * disabled until that call is made. The instrument commands read
 * ProfileManager.Instance.ActiveProfile each time they run. They cast its Instrument to capability
 * interfaces such as ILcSupport, IMsdSupport or IProtectionSupport and do nothing when the cast
 * fails. Slow or blocking work is handed to worker threads or tasks, and results go back to the UI
 * through PanelThreadHelper or a captured Dispatcher. Other commands start external programs, such
 * as the tuner, the help browser or a program found through the registry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Welnovel.Account;
using Welnovel.Controls.Common;
using Welnovel.Converter.Logger;
using Welnovel.Globals.Commands;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Tests;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Tuner;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Controls;
using Welnovel.Panel.UI.Pages;
using Welnovel.Panel.UI.Properties;
using IPanelPage = Welnovel.Panel.UI.Pages.IPanelPage;
using MessageBox = System.Windows.MessageBox;
using Settings = Welnovel.Panel.UI.Properties.Settings;
using System.Windows.Threading;

namespace Welnovel.Panel.UI.Helpers
{
	/// <summary>
	/// Управляющие команды, которые можно исполнить из любых точек интерфейса.
	/// </summary>
	public static class GlobalCommands
	{
		#region Static fields

		/// <summary>
		/// Each ICommand field here caches the command built on the first read of its property; the
		/// property's null check creates it once and returns that instance afterwards, so bindings
		/// that read it later share it.
		/// </summary>
		private static ICommand _navigateToConnections;
		/// <summary>
		/// The single navigation target for every page command; it stays null until
		/// SetNavigationService runs, and while it is null TestNavigationService returns false, so
		/// every navigation command reports that it cannot execute.
		/// </summary>
		private static NavigationServiceDummy _navigationService;
		private static ICommand _navigateToState;
		private static ICommand _navigateToConfig;
		private static ICommand _navigateToMode;
		private static ICommand _godMode;
		private static ICommand _enableMnemoEdit;
		private static ICommand _navigateToFind;
		private static ICommand _navigateToSaveConfig;
		private static ICommand _navigateToLoadConfig;
		private static ICommand _cooling;
		private static ICommand _navigateToProfiles;
		private static ICommand _navigateBack;
		private static ICommand _navigateToHostingPage;
		private static ICommand _navigateToPeripheryPage;
		private static ICommand _navigateToSaveMode;
		private static ICommand _navigateToLoadMode;
		private static SimpleCommand _navigateToAbout;
		private static ICommand _purge;
		private static ICommand _diagnostic;
		private static ICommand _stop;
		private static ICommand _ignition;
		private static ICommand _startMsdTuner;
		private static ICommand _msdGatewayPumoing;
		private static ICommand _msdStop;
		private static ICommand _navigateToStopPage;
		private static ICommand _changeAnalysisTime;
		private static ICommand _stopPurge;
		private static ICommand _navigateToModBus;
		private static ICommand _navigateToServiceOperationsCommand;
		private static ICommand _navigateToDiagnosticsCommand;
		private static ICommand _secretModeCommand;
		private static ICommand _navigateToSchedulerPage;
		private static ICommand _showLogFolder;
		private static ICommand _showDiagnosticsLogFolder;
		private static ICommand _showDiagnosticsLogFolderInFar;
		private static ICommand _launchLogViewer;
		private static ICommand _launchLogViewerFull;
		private static ICommand _exportLog;
		private static ICommand _purgeDetector;
		private static ICommand _stopPurgeDetector;
		private static ICommand _standBy;
		private static ICommand _commandHelp;
		private static ICommand _commandVersionsInfo;
		private static ICommand _commandExit;
		private static ICommand _commandChangeLocale;
		/// <summary>
		/// Public and static, so whatever array CommandEatMemory assigns here stays reachable until
		/// the next assignment replaces it.
		/// </summary>
		public static byte[] Memory = new byte[0];
		private static List<byte[]> _fakeBuffer = new List<byte[]>();
		/// <summary>
		/// Tracks whether ShowMemorySize is currently subscribed to
		/// MemoryWatcher.OnMemorySizeUpdated, so each run of CommandShowMemory switches between
		/// subscribing and unsubscribing.
		/// </summary>
		private static bool _showMemoryFlag;
		private static ICommand _commandShowMemory;
		private static ICommand _commandRestart;
		private static ICommand _commandShowVersions;
		private static ICommand _commandLogInFar;
		private static ICommand _commandShowOccupators;
		private static ICommand _showServers;
		private static ICommand _commandFreeConnection;
		private static ICommand _msdStartDiagnosticsCommand;
		private static ICommand _startMsdSettingsCommand;
		private static ICommand _commandSetProtection;
		private static ICommand _commandRemoveProtection;
		private static ICommand _commandEatMemory;
		private static ICommand _rebootGuiCommand;
		private static ICommand _malinaUpdateCommand;
		private static ICommand _updateMsdTouch;
		private static ICommand _commandEnterActivationCodeCommand;

		#endregion //Static fields


		#region Properties

		/// <summary>
		/// Применить изменения; the page showing them binds it (ConfigPageExternalControl).
		/// </summary>
		public static readonly RoutedUICommand Apply = new RoutedUICommand(Resources.ConfigPageEx_Apply, "Apply", typeof(GlobalCommands));

		/// <summary>
		/// Удалить конфигурацию прибора; bound by ConfigPageExternalControl.
		/// </summary>
		public static readonly RoutedUICommand RemoveConfig = new RoutedUICommand(Resources.ConfigPageExternalControl_CommandRemoveConfig, "RemoveConfig", typeof(GlobalCommands));


		/// <summary>
		/// Переход к списку подключений.
		/// </summary>
		public static ICommand NavigateToConnections
		{
			get
			{
				// The execute delegate navigates to ConnectionPage.Instance, but the check reads
				// the _instance field. A null field still passes through TestNavigationService's
				// null branch, so the command is enabled even before that field is set.
				return _navigateToConnections ??
					   (_navigateToConnections = new SimpleCommand(Resources.GlobalCommands_NavigateToConnections,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								// Returning quietly here lets the command be executed before
								// SetNavigationService without throwing; the same guard repeats in
								// most navigation commands below.
								if (_navigationService == null)
									return;
								_navigationService.Navigate(ConnectionPage.Instance);
							},
							(ICommand command, object o) => TestNavigationService(ConnectionPage._instance)
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		/// <summary>
		/// Переход к списку профилей.
		/// </summary>
		public static ICommand NavigateToProfiles
		{
			get
			{
				// The execute delegate may land on either ConnectionPage or ProfilesPage, so the
				// check disables the command while either of those pages is the current content.
				return _navigateToProfiles ??
					   (_navigateToProfiles = new SimpleCommand(Resources.GlobalCommands_NavigateToProfiles,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (_navigationService == null)
									return;

								FrameworkElement element;
								// With a connected instrument in the active profile, the profiles
								// command opens the connection page instead. For example,
								// ActiveProfile set, Instrument set and IsConnected true chooses
								// ConnectionPage; any of those missing chooses ProfilesPage.
								if (ProfileManager.Instance.ActiveProfile != null
								    && ProfileManager.Instance.ActiveProfile.Instrument != null
								    && ProfileManager.Instance.ActiveProfile.Instrument.IsConnected)
									element = ConnectionPage.Instance;
								else
									element = ProfilesPage.Instance;

								_navigationService.Navigate(element);
							},
							(ICommand command, object o) =>
								TestNavigationService(ProfilesPage._instance) &&
								TestNavigationService(ConnectionPage._instance)
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		/// <summary>
		/// Переход к текущему состоянию прибора.
		/// </summary>
		public static ICommand NavigateToState
		{
			get
			{
				// Besides the page check, the state page needs an active profile, because it shows
				// that profile's instrument.
				return _navigateToState ??
					   (_navigateToState = new SimpleCommand(Resources.GlobalCommands_NavigateToState,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (_navigationService == null)
									return;
								_navigationService.Navigate(StatePage.Instance);
							},
							(ICommand command, object o) => TestNavigationService(StatePage._instance) &&
															ProfileManager.Instance.ActiveProfile != null
						// ReSharper restore RedundantLambdaParameterType
							));
			}
		}

		public static ICommand NavigateToModBus
		{
			get
			{
				// The label is a literal rather than a resource. The check calls
				// ModBusPage.Instance, not the _instance field used by most other page commands.
				return _navigateToModBus ??
					(_navigateToModBus = new SimpleCommand("ModBus", NavigateToModBusExecuted, NavigateToModBusCanExecute));
			}
		}

		private static void NavigateToModBusExecuted(ICommand command, object param)
		{
			_navigationService.Navigate(ModBusPage.Instance);
		}

		private static bool NavigateToModBusCanExecute(ICommand command, object param)
		{
			// Enabled when ModBusPage is not the current content and a profile is active.
			return TestNavigationService(ModBusPage.Instance) && ProfileManager.Instance.ActiveProfile != null;
		}


		public static ICommand NavigateToServiceOperationsCommand
		{
			get
			{
                // Navigation goes to ServiceOperationsPage.Instance. The check reads the _instance
                // field and also requires an active profile.
                return _navigateToServiceOperationsCommand ??
				 (_navigateToServiceOperationsCommand = new SimpleCommand(Resources.GlobalCommands_NavigateToServiceOperationsCommand, NavigateToServiceOperationsCommandExecuted, NavigateToServiceOperationsCommandCanExecute));
            }
		}

		private static void NavigateToServiceOperationsCommandExecuted(ICommand command, object param)
		{
			if (_navigationService == null)
				return;
			_navigationService.Navigate(ServiceOperationsPage.Instance);
		}

		private static bool NavigateToServiceOperationsCommandCanExecute(ICommand command, object param)
		{
			return TestNavigationService(ServiceOperationsPage._instance) && ProfileManager.Instance.ActiveProfile != null;
		}

		public static ICommand NavigateToDiagnosticsCommand
		{
			get
			{
				// The label is a fixed literal. The check uses DiagnosticsPage.Instance and
				// requires an active profile.
				return _navigateToDiagnosticsCommand ??
					 (_navigateToDiagnosticsCommand = new SimpleCommand("Сигнал общей аварии", NavigateToDiagnosticsExecuted, NavigateToDiagnosticsCanExecute));
			}
		}

		private static bool NavigateToDiagnosticsCanExecute(ICommand arg1, object arg2)
		{
			return TestNavigationService(DiagnosticsPage.Instance) && ProfileManager.Instance.ActiveProfile != null;
		}

		private static void NavigateToDiagnosticsExecuted(ICommand arg1, object arg2)
		{
			if (_navigationService == null)
				return;
			_navigationService.Navigate(DiagnosticsPage.Instance);
		}

		/// <summary>
		/// Переход к странице конфигурации.
		/// </summary>
		public static ICommand NavigateToConfig
		{
			get
			{
				return _navigateToConfig ??
					   (_navigateToConfig = new SimpleCommand(Resources.GlobalCommands_NavigateToConfig,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (_navigationService == null)
									return;
								_navigationService.Navigate(ConfigPage.Instance);
							},
							(ICommand command, object o) => TestNavigationService(ConfigPage._instance) &&
															ProfileManager.Instance.ActiveProfile != null
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		/// <summary>
		/// Переход к странице режима.
		/// </summary>
		public static ICommand NavigateToMode
		{
			get
			{
				return _navigateToMode ??
					   (_navigateToMode = new SimpleCommand(Resources.GlobalCommands_NavigateToMode,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (_navigationService == null)
									return;
								_navigationService.Navigate(ModePage.Instance);
							},
							(ICommand command, object o) => TestNavigationService(ModePage._instance) &&
															ProfileManager.Instance.ActiveProfile != null
						// ReSharper restore RedundantLambdaParameterType
							));
			}
		}

		/// <summary>
		/// Godmode.
		/// </summary>
		public static ICommand GodMode
		{
			get
			{
				// No canExecute delegate is passed here. The permission check happens inside
				// GodModeExecuted when it runs.
				return _godMode ?? (_godMode = new SimpleCommand(Resources.GlobalCommands_GodMode, GodModeExecuted));
			}
		}

		private static void GodModeExecuted(ICommand arg1, object arg2)
		{
			// Only a user with ManageUsers permission can flip the flag; anyone else gets a red
			// popup and the flag stays unchanged.
			if (AccountManager.Instance.CheckPermissions(Permissions.ManageUsers))
				GlobalFlagsManager.Instance.GodMode = !GlobalFlagsManager.Instance.GodMode;
			else
				MessageHelper.PopupMessage(Resources.PrivilegesElevationNeeded, Ph.P(), AlertLogLevel.Red);
		}

		public static ICommand SecretModeCommand
		{
			get
			{
				return _secretModeCommand ??
					 (_secretModeCommand = new SimpleCommand("SecretModeCommand", SecretModeCommandExecuted, SecretModeCommandCanExecute));
			}
		}

		private static void SecretModeCommandExecuted(ICommand command, object param)
		{
			// Unlike GodMode, this toggle has no permission check, and its canExecute always
			// returns true.
			GlobalFlagsManager.Instance.SecretMode = !GlobalFlagsManager.Instance.SecretMode;
		}

		private static bool SecretModeCommandCanExecute(ICommand command, object param)
		{
			return true;
		}

		/// <summary>
		/// Переход к странице поиска.
		/// </summary>
		public static ICommand NavigateToFind
		{
			get
			{
				return _navigateToFind ??
					   (_navigateToFind = new SimpleCommand(Resources.GlobalCommands_NavigateToFind,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (_navigationService == null)
									return;
								_navigationService.Navigate(FindPage.Instance);
							},
							(ICommand command, object o) => (ProfileManager.Instance.ActiveProfile == null ||
															 ProfileManager.Instance.ActiveProfile.Instrument == null ||
															 !ProfileManager.Instance.ActiveProfile.Instrument.
																 IsConnected)
															&&
															!ProfileManager.Instance.IsSingleProfileMode
															&& TestNavigationService(FindPage._instance)
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		/// <summary>
		/// Переход к странице сохранения конфигурации.
		/// </summary>
		public static ICommand NavigateToSaveConfig
		{
			get
			{
				return _navigateToSaveConfig ??
					   (_navigateToSaveConfig = new SimpleCommand(Resources.GlobalCommands_NavigateToSaveConfig,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (_navigationService == null)
									return;
								_navigationService.Navigate(SaveConfigPage.Instance);
							},
							(ICommand command, object o) => TestActiveProfile(SaveConfigPage.Instance)
						// ReSharper restore RedundantLambdaParameterType
							));
			}
		}

		/// <summary>
		/// Переход к странице загрузки конфигурации.
		/// </summary>
		public static ICommand NavigateToLoadConfig
		{
			get
			{
				return _navigateToLoadConfig ??
					   (_navigateToLoadConfig = new SimpleCommand(Resources.GlobalCommands_NavigateToLoadConfig,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (_navigationService == null)
									return;
								_navigationService.Navigate(LoadConfigPage.Instance);
							},
							(ICommand command, object o) => TestActiveProfile(LoadConfigPage.Instance)
						// ReSharper restore RedundantLambdaParameterType
							));
			}
		}

		/// <summary>
		/// Переход к странице сохранения режима.
		/// </summary>
		public static ICommand NavigateToSaveMode
		{
			get
			{
				// Uses the same label resource as NavigateToSaveConfig, but navigates to
				// SaveModePage.
				return _navigateToSaveMode ??
					   (_navigateToSaveMode = new SimpleCommand(Resources.GlobalCommands_NavigateToSaveConfig,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (_navigationService == null)
									return;
								_navigationService.Navigate(SaveModePage.Instance);
							},
							(ICommand command, object o) => TestActiveProfile(SaveModePage.Instance)
						// ReSharper restore RedundantLambdaParameterType
							));
			}
		}

		/// <summary>
		/// Переход к странице загрузки режима.
		/// </summary>
		public static ICommand NavigateToLoadMode
		{
			get
			{
				return _navigateToLoadMode ??
					   (_navigateToLoadMode = new SimpleCommand(Resources.GlobalCommands_NavigateToLoadConfig,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (_navigationService == null)
									return;
								_navigationService.Navigate(LoadModePage.Instance);
							},
							(ICommand command, object o) => AccountManager.Instance.CheckPermissions(Permissions.TuneMass) && TestActiveProfile(LoadModePage.Instance)
						// ReSharper restore RedundantLambdaParameterType
							));
			}
		}

		/// <summary>
		/// Переход на панель периферии
		/// </summary>
		public static ICommand NavigateToHostingPage
		{
			get
			{
				// Only one delegate is given, and it evaluates TestPeripheryActive for
				// HostingPage. That test needs an active profile whose instrument has at least one
				// periphery plugin.
				return _navigateToHostingPage ?? (_navigateToHostingPage = new SimpleCommand("HostingPage",
					// ReSharper disable once RedundantLambdaParameterType
					(command, o) => TestPeripheryActive(HostingPage.Instance)));
			}
		}

		/// <summary>
		/// Переход к странице планировщика.
		/// </summary>
		public static ICommand NavigateToSchedulerPage
		{
			get
			{
				return _navigateToSchedulerPage ??
					   (_navigateToSchedulerPage = new SimpleCommand(Resources.GlobalCommands_NavigateToSchedulerPage,
							NavigateToSchedulerPageExecuted, NavigateToSchedulerPageCanExecute));
			}
		}

		private static void NavigateToSchedulerPageExecuted(ICommand command, object param)
		{
			_navigationService.Navigate(SchedulerPage.Instance);
		}

		private static bool NavigateToSchedulerPageCanExecute(ICommand command, object param)
		{
			// Application.Current is checked first, so without a running application the scheduler
			// page is never reported as available.
			return Application.Current != null && TestNavigationService(SchedulerPage._instance);
		}

		/// <summary>
		/// Переход на страницу отображения периферии
		/// </summary>
		public static ICommand NavigateToPeripheryPage
		{
			get
			{
				return _navigateToPeripheryPage ?? (_navigateToPeripheryPage = new SimpleCommand(Resources.GlobalCommands_NavigateToPeripheryPage,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								// The command parameter must be a FrameworkElement whose
								// DataContext is the TaskManager to show; any other parameter
								// makes execution a no-op.
								FrameworkElement element = o as FrameworkElement;
								if (element == null)
									return;

								Welnovel.Panel.TaskManager.TaskManager tm = element.DataContext as Welnovel.Panel.TaskManager.TaskManager;
								if (tm == null)
									return;

								// Skips navigation only when the periphery test fails and the page
								// already holds this same TaskManager. A different TaskManager, or
								// a passing periphery test, goes on to assign the TaskManager and
								// navigate.
								if (!TestPeripheryActive(PeripheryPage.Instance) && PeripheryPage.Instance.TaskManager == tm)
									return;

								PeripheryPage.Instance.TaskManager = tm;
								_navigationService.Navigate(PeripheryPage.Instance);
							},
							(ICommand command, object o) =>
							{
								FrameworkElement element = o as FrameworkElement;
								if (element == null)
									return false;

								// Enabled when the element's DataContext differs from the page's
								// current TaskManager, or when the periphery page is not the
								// current content. With a non-FrameworkElement parameter it is
								// always disabled.
								return Application.Current != null && (PeripheryPage.Instance.TaskManager != element.DataContext ||
								       TestNavigationService(PeripheryPage._instance));
							}
						// ReSharper restore RedundantLambdaParameterType
							));
			}
		}

		/// <summary>
		/// Переход на страницу торможения
		/// </summary>
		public static ICommand NavigateToStopPage
		{
			get
			{
				return _navigateToStopPage ?? (_navigateToStopPage = new SimpleCommand(Resources.GlobalCommands_NavigateToStopPage,
					// ReSharper disable RedundantLambdaParameterType
						(ICommand command, object o) =>
						{
							// Opens PowerPage. No canExecute delegate is supplied, and there is no
							// null check on the navigation service.
							_navigationService.Navigate(PowerPage.Instance);
						}));
			}
		}

		/// <summary>
		/// Открытие папки с логами в Проводнике.
		/// </summary>
		public static ICommand ShowLogFolder
		{
			get
			{
				return _showLogFolder ??
					   (_showLogFolder = new SimpleCommand(Resources.GlobalCommands_ShowLogFolder, ShowLogFolderExecuted, ShowLogFolderCanExecute));
			}
		}

		private static void ShowLogFolderExecuted(ICommand command, object param)
		{
			if (GlobalLogWrapper.Current == null)
				return;

			// Passes the current log file, not a folder, to LogHelper.ShowLogFile; the canExecute
			// below keeps the command disabled while GlobalLogWrapper.Current is null.
			LogHelper.ShowLogFile(GlobalLogWrapper.Current.GetCurrentLogFile());
		}

		private static bool ShowLogFolderCanExecute(ICommand command, object param)
		{
			return GlobalLogWrapper.Current != null;
		}

		public static ICommand ShowDiagnosticsLogFolder
		{
			get
			{
				return _showDiagnosticsLogFolder ?? (_showDiagnosticsLogFolder = new SimpleCommand("ShowDiagnosticsLogFolder", ShowDiagnosticsLogFolderExecuted,ShowDiagnosticsLogFolderCanExecute));
			}
		}

		private static void ShowDiagnosticsLogFolderExecuted(ICommand command, object param)
		{
			// Uses the profile flagged IsSelected in the profile list, not ActiveProfile, so it
			// works for a profile that is only highlighted.
			Profile.Profile profile = ProfileManager.Instance.Profiles.FirstOrDefault(p => p.IsSelected);
			if(profile == null)
				return;

			// The folder is the profile's name under DiagnosticLog.BinaryLogFolder; for a profile
			// named Lab1 it becomes BinaryLogFolder\Lab1.
			string folder = Path.Combine(DiagnosticLog.BinaryLogFolder, profile.Name);
			LogHelper.ShowLogFolder(folder);
		}

		private static bool ShowDiagnosticsLogFolderCanExecute(ICommand command, object param)
		{
			return true;
		}

		public static ICommand ShowDiagnosticsLogFolderInFar
		{
			get
			{
				return _showDiagnosticsLogFolderInFar ?? (_showDiagnosticsLogFolderInFar = new SimpleCommand("ShowDiagnosticsLogFolderInFar", ShowDiagnosticsLogFolderInFarExecuted,ShowDiagnosticsLogFolderInFarCanExecute));
			}
		}

		private static void ShowDiagnosticsLogFolderInFarExecuted(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.Profiles.FirstOrDefault(p => p.IsSelected);
			if (profile == null)
				return;

			string folder = Path.Combine(DiagnosticLog.BinaryLogFolder, profile.Name);
			// Hands the diagnostics folder to the RunFar overload that accepts an argument-setting
			// callback; the callback replaces the default empty Arguments on the ProcessStartInfo.
			RunFar(info =>
			       {
					   info.Arguments = " " + folder;
			       });
		}

		private static bool ShowDiagnosticsLogFolderInFarCanExecute(ICommand command, object param)
		{
			return true;
		}

		/// <summary>
		/// Запуск средства просмотра логов.
		/// </summary>
		public static ICommand LaunchLogViewer
		{
			get
			{
				return _launchLogViewer ??
					   (_launchLogViewer = new SimpleCommand(Resources.GlobalCommands_LaunchLogViewer, LaunchLogViewerExecuted, LaunchLogViewerCanExecute));
			}
		}

		private static void LaunchLogViewerExecuted(ICommand command, object param)
		{
			// Both log-viewer commands make the same call with Flags.LogSuffix and true, and both
			// require a current log wrapper.
			LogHelper.ShowLogViewer(Flags.LogSuffix, true);
		}

		private static bool LaunchLogViewerCanExecute(ICommand command, object param)
		{
			return (GlobalLogWrapper.Current != null);
		}

		/// <summary>
		/// Запуск средства просмотра логов.
		/// </summary>
		public static ICommand LaunchLogViewerFull
		{
			get
			{
				return _launchLogViewerFull ??
					(_launchLogViewerFull = new SimpleCommand(Resources.GlobalCommands_LaunchLogViewer, LaunchLogViewerExecutedFull, LaunchLogViewerCanExecuteFull));
			}
		}

		private static void LaunchLogViewerExecutedFull(ICommand command, object param)
		{
			LogHelper.ShowLogViewer(Flags.LogSuffix, true);
		}

		private static bool LaunchLogViewerCanExecuteFull(ICommand command, object param)
		{
			return (GlobalLogWrapper.Current != null);
		}

		/// <summary>
		/// Экспорт текущего лога.
		/// </summary>
		public static ICommand ExportLog
		{
			get
			{
				return _exportLog ??
					   (_exportLog = new SimpleCommand(Resources.GlobalCommands_ExportLog, ExportLogExecuted, ExportLogCanExecute));
			}
		}

		private static void ExportLogExecuted(ICommand command, object param)
		{
			// Dereferences GlobalLogWrapper.Current without a check, so it depends on
			// ExportLogCanExecute having confirmed it is non-null.
			LogHelper.ExportLog(GlobalLogWrapper.Current.GetCurrentLogFile(), Flags.LogSuffix);
		}

		private static bool ExportLogCanExecute(ICommand command, object param)
		{
			return (GlobalLogWrapper.Current != null);
		}

		#endregion //Properties


		#region Methods

		/// <summary>
		/// Проверяет, можно ли перейти на указанную страницу.
		/// </summary>
		/// <param name="page"> Страница интерфейса, которую надо перейти. </param>
		private static bool TestNavigationService(FrameworkElement page)
		{
			// Returns true when a navigation service exists and the page either is null or differs
			// from the displayed content. For example, page null gives true, while page equal to
			// _navigationService.Content gives false, which greys out the button for the page
			// already shown.
			return _navigationService != null &&
				   ((page != null && !page.Equals(_navigationService.Content)) || (page == null));
		}

		private static bool TestActiveProfile(FrameworkElement page)
		{
			// Adds the need for an active profile to the navigation test; save and load commands
			// build on this.
			return TestNavigationService(page) &&
				   ProfileManager.Instance.ActiveProfile != null;
		}

		private static bool TestInstrument(Page page)
		{
			// One step further than TestActiveProfile, also requiring the active profile to have
			// an Instrument.
			return TestActiveProfile(page) &&
				   ProfileManager.Instance.ActiveProfile.Instrument != null;
		}

		private static bool TestPeripheryActive(FrameworkElement page)
		{
			// Needs an active profile whose instrument implements IPeripherySupport and reports a
			// PluginsCount above zero. An instrument with no plugins disables the periphery and
			// hosting commands.
			return TestActiveProfile(page) && ProfileManager.Instance.ActiveProfile.Instrument is IPeripherySupport
				   && ((IPeripherySupport)ProfileManager.Instance.ActiveProfile.Instrument).PeripheryProcessor.PluginsCount > 0;
		}

		/// <summary>
		/// Перезапускает аналитику первого процессора анализа.
		/// </summary>
		public static ICommand EnableMnemoEdit
		{
			get
			{
				return _enableMnemoEdit ??
					   (_enableMnemoEdit = new SimpleCommand(Resources.GlobalCommands_EnableMnemoEdit,
						// ReSharper disable RedundantLambdaParameterType
							(ICommand command, object o) =>
							{
								// No canExecute guards this command, so it needs an active profile
								// whose first analysis processor is an AnalysisProcessor. First
								// throws on an empty processor list, and the cast throws for any
								// other processor type.
								AnalysisProcessor analysisProcessor = (AnalysisProcessor)ProfileManager.Instance.ActiveProfile.AnalysisProcessorManager.Processors.First();
								analysisProcessor.RestartAnalytic(null);
							}
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		public static void SetNavigationService(ContentControl contentControl)
		{
			// Each call wraps the given ContentControl in a new NavigationServiceDummy and
			// replaces the previous one; navigation commands use whichever wrapper is current when
			// they run.
			_navigationService = new NavigationServiceDummy(contentControl);
		}

		public static FrameworkElement GetActivePage()
		{
			// Returns null when the displayed content is not a ContentControl; it reads
			// _navigationService directly, so it needs SetNavigationService to have run first.
			return _navigationService.Content as ContentControl;
		}

		internal static NavigationServiceDummy NavigationService
		{
			get
			{
				return _navigationService;
			}
		}

		/// <summary>
		/// Включает охлаждение прибора.
		/// </summary>
		public static ICommand Cooling
		{
			get
			{
				return _cooling ??
					   (_cooling = new SimpleCommand(Resources.GlobalCommands_Cooling,
						// ReSharper disable RedundantLambdaParameterType
							(ICommand command, object o) =>
							{
								// The cooling request runs only after the user confirms; the
								// profile and instrument are checked again inside the callback
								// because either may have changed while the prompt was open.
								ContentHostingService.Confirm(
									Resources.GlobalCommands_CoolingOn,
									() =>
									{
										if (ProfileManager.Instance.ActiveProfile == null)
											return;
										if (ProfileManager.Instance.ActiveProfile.Instrument == null)
											return;

										ProfileManager.Instance.ActiveProfile.Instrument.Cooling();
									});
							},
							(ICommand command, object o) =>
										 ProfileManager.Instance.ActiveProfile != null &&
										 ProfileManager.Instance.ActiveProfile.Instrument != null &&
										 ProfileManager.Instance.ActiveProfile.Instrument.IsConnected
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		/// <summary>
		/// Напускает газ в прибор.
		/// </summary>
		public static ICommand Purge
		{
			get
			{
				return _purge ??
					   (_purge = new SimpleCommand(Resources.GlobalCommands_Purge,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (ProfileManager.Instance.ActiveProfile == null)
									return;
								// A profile whose instrument does not implement ILcSupport makes
								// the purge a silent no-op.
								ILcSupport lc = ProfileManager.Instance.ActiveProfile.Instrument as ILcSupport;
								if (lc == null)
									return;
								lc.Purge();
							},
							(ICommand command, object o) =>
							{
								Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
								if (profile == null || profile.Instrument == null)
									return false;

								ILcSupport lc = profile.Instrument as ILcSupport;
								// Purge is offered only for ILcSupport instruments that have no
								// SetupStart entry in their Stage collection; a single SetupStart
								// entry disables it.
								bool isPurge = profile.Instrument.Stage.Any(s => s == InstrumentStage.SetupStart);
								return lc != null && !isPurge;
							}
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		/// <summary>
		/// Прекращает напуск газа в прибор.
		/// </summary>
		public static ICommand StopPurge
		{
			get
			{
				return _stopPurge ??
					   (_stopPurge = new SimpleCommand(Resources.GlobalCommands_StopPurge,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (ProfileManager.Instance.ActiveProfile == null)
									return;
								ILcSupport lc = ProfileManager.Instance.ActiveProfile.Instrument as ILcSupport;
								if (lc == null)
									return;
								lc.StopPurge();
							},
							(ICommand command, object o) =>
							{
								Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
								if (profile == null)
									return false;

								// Stopping the purge has no stage condition, so it stays available
								// during SetupStart, when Purge itself is disabled. It also
								// accepts a profile with a null Instrument, because the cast then
								// gives null and the check returns false.
								ILcSupport lc = profile.Instrument as ILcSupport;
								return lc != null;
							}
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		/// <summary>
		/// Напускает газ в детектор.
		/// </summary>
		public static ICommand PurgeDetector
		{
			get
			{
				return _purgeDetector ??
					   (_purgeDetector = new SimpleCommand(Resources.GlobalCommands_PurgeDetector, PurgeDetectorExecuted, PurgeDetectorCanExecute));
			}
		}

		private static void PurgeDetectorExecuted(ICommand command, object param)
		{
			if (ProfileManager.Instance.ActiveProfile == null)
				return;
			ILcSupport lc = ProfileManager.Instance.ActiveProfile.Instrument as ILcSupport;
			if (lc == null)
				return;
			lc.PurgeDetector();
		}

		private static bool PurgeDetectorCanExecute(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null || profile.Instrument == null)
				return false;

			ILcSupport lc = profile.Instrument as ILcSupport;
			// Same gate as Purge: an ILcSupport instrument and no SetupStart stage.
			bool isPurge = profile.Instrument.Stage.Any(s => s == InstrumentStage.SetupStart);
			return lc != null && !isPurge;
		}

		/// <summary>
		/// Прекращает напуск газа в детектор.
		/// </summary>
		public static ICommand StopPurgeDetector
		{
			get
			{
				return _stopPurgeDetector ??
					   (_stopPurgeDetector = new SimpleCommand(Resources.GlobalCommands_StopPurgeDetector, StopPurgeDetectorExecuted, StopPurgeDetectorCanExecute));
			}
		}

		private static void StopPurgeDetectorExecuted(ICommand command, object param)
		{
			if (ProfileManager.Instance.ActiveProfile == null)
				return;
			ILcSupport lc = ProfileManager.Instance.ActiveProfile.Instrument as ILcSupport;
			if (lc == null)
				return;
			lc.StopPurgeDetector();
		}

		private static bool StopPurgeDetectorCanExecute(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return false;

			ILcSupport lc = profile.Instrument as ILcSupport;
			// Like StopPurge, this is enabled whenever the instrument supports ILcSupport, with no
			// stage check.
			return lc != null;
		}
		
		/// <summary>
		/// Запускает диагностику системы.
		/// </summary>
		public static ICommand Diagnostic
		{
			get
			{
				return _diagnostic ??
					   (_diagnostic = new SimpleCommand(Resources.GlobalCommands_Diagnostic, DiagnosticExecuted, DiagnosticCanExecute));
			}
		}

		private static void DiagnosticExecuted(ICommand command, object o)
		{
			if (ProfileManager.Instance.ActiveProfile == null)
				return;
			ILcSupport lc = ProfileManager.Instance.ActiveProfile.Instrument as ILcSupport;
			if (lc == null)
				return;
			lc.StartDiagnostics();
		}

		private static bool DiagnosticCanExecute(ICommand command, object o)
		{
			if (ProfileManager.Instance.ActiveProfile == null) return false;
			if (ProfileManager.Instance.ActiveProfile.Instrument is ILcSupport)
			{
				// All over an empty Stage collection returns true, so an instrument with no stages
				// at all allows diagnostics.
				return ProfileManager.Instance.ActiveProfile.Instrument.Stage.All(s => s != InstrumentStage.SetupStart);
			}
			return false;
		}

		/// <summary>
		/// Останавливает насосы прибора.
		/// </summary>
		public static ICommand Stop
		{
			get
			{
				// Caches the command with an explicit null check instead of the ?? form used
				// elsewhere; the effect is the same.
				if (_stop == null)
					_stop = new SimpleCommand(
						Resources.GlobalCommands_StopPumps,
// ReSharper disable RedundantLambdaParameterType
						(ICommand command, object o) =>
							{
								if (ProfileManager.Instance.ActiveProfile == null)
									return;
								ILcSupport lc = ProfileManager.Instance.ActiveProfile.Instrument as ILcSupport;
								if (lc == null)
									return;
								// The lc.Stop method group is bound to the ILcSupport instance
								// found at execute time, so the confirmation stops that instrument
								// even if the active profile changes before the user answers.
								ContentHostingService.Confirm(
									Resources.GlobalCommands_StopPump,
									lc.Stop,
									null);
							},
						(ICommand command, object o) => ProfileManager.Instance.ActiveProfile != null &&
														ProfileManager.Instance.ActiveProfile.Instrument is ILcSupport &&
														ProfileManager.Instance.ActiveProfile.Instrument.Stage.All(
															s => s != InstrumentStage.SetupStart)
// ReSharper restore RedundantLambdaParameterType
						);
				return _stop;
			}
		}

		/// <summary>
		/// Переводит прибор в режим ожидания.
		/// </summary>
		public static ICommand StandBy
		{
			get
			{
				return _standBy ??
					   (_standBy = new SimpleCommand(Resources.GlobalCommands_StandBy,
						// ReSharper disable RedundantLambdaParameterType
							(ICommand command, object o) =>
							{
								if (ProfileManager.Instance.ActiveProfile == null)
									return;
								ILcSupport lc = ProfileManager.Instance.ActiveProfile.Instrument as ILcSupport;
								if (lc == null)
									return;
								// Entering standby has the same guard as Stop, but there is no
								// confirmation step.
								lc.StandBy();
							},
							(ICommand command, object o) =>
										 ProfileManager.Instance.ActiveProfile != null &&
										 ProfileManager.Instance.ActiveProfile.Instrument is ILcSupport &&
										 ProfileManager.Instance.ActiveProfile.Instrument.Stage.All(s => s != InstrumentStage.SetupStart)
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		/// <summary>
		/// Выполняет поджиг и переходит к состоянию прибора.
		/// </summary>
		public static ICommand Ignition
		{
			get
			{
				return _ignition ??
					   (_ignition = new SimpleCommand(Resources.GlobalCommands_Ignition,
						// ReSharper disable RedundantLambdaParameterType
							(ICommand command, object o) =>
							{
								if (ProfileManager.Instance.ActiveProfile == null)
									return;
								if (ProfileManager.Instance.ActiveProfile.Instrument == null)
									return;
								// Ignition needs only a non-null instrument. Unlike Cooling, it
								// does not require IsConnected.
								ProfileManager.Instance.ActiveProfile.Instrument.Ignition();
								// After ignition the command calls the state page command's
								// Execute directly. That delegate returns without navigating when
								// no navigation service is set.
								NavigateToState.Execute(null);
							},
							(ICommand command, object o) => ProfileManager.Instance.ActiveProfile != null &&
															ProfileManager.Instance.ActiveProfile.Instrument != null
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		/// <summary>
		/// Переход к странице «О программе».
		/// </summary>
		public static ICommand NavigateToAbout
		{
			get
			{
				return _navigateToAbout ??
					   (_navigateToAbout = new SimpleCommand(Resources.GlobalCommands_NavigateToAbout,
						// ReSharper disable RedundantLambdaParameterType Иначе вообще не компилируется.
							(ICommand command, object o) =>
							{
								if (_navigationService == null)
									return;
								_navigationService.Navigate(AboutPage.Instance);
							},
							(ICommand command, object o) => TestNavigationService(AboutPage._instance)
						// ReSharper restore RedundantLambdaParameterType
							)
						);
			}
		}

		/// <summary>
		/// Запуск программы Тюнера.
		/// </summary>
		public static ICommand MsdStartTuner
		{
			get
			{
				return _startMsdTuner ?? (_startMsdTuner = new SimpleCommand(Resources.GlobalCommands_MsdStartTune, StartMsdTunerExecuted, StartMsdTunerCanExecute));
			}
		}

		private static string TunerPath
		{
			get
			{
				// Returns null when the registry subkey is missing and an empty string when it has
				// no Path value; both make File.Exists false in StartMsdTunerExecuted, which then
				// shows the not-installed message.
				using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine)
				{
					using (RegistryKey k = key.OpenSubKey(@"Software\Welnovel\MSD"))
					{
						return k != null ? (k.GetValue("Path") == null ? "" : k.GetValue("Path").ToString()) : null;
					}
				}
			}
		}

		private static void StartMsdTunerExecuted(ICommand command, object param)
		{
			ContentHostingService.Confirm(Resources.GlobalCommands_StartMsdTunerExecuted, () =>
			{
				string tunerPath = TunerPath;
				// File.Exists returns false for null or empty input, which covers both
				// missing-registry cases of TunerPath.
				if (!File.Exists(tunerPath))
				{
					ContentHostingService.ShowMessage(Resources.GlobalCommands_StartMsdTunerNotInstalled);
					return;
				}

				// Captures the dispatcher of the thread that runs the confirmation callback, so
				// the task continuation can post reconnect work back to it later.
				Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

				Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
				IMsdSupport instrument = profile.Instrument as IMsdSupport;
				if (instrument == null) return;
				EventsLogger.Info("GlobalCommands", @"Запуск тюнера. Отключаем МСД.");
				// The MSD connection is dropped before the external tuner starts.
				instrument.MsdProcessor.Disconnect();

				Process tunerProcess = Process.Start(tunerPath, string.Format("ip={0} module=status", new IPAddress(profile.Connection.MsdAddress)));
				if (tunerProcess == null) return;

				// Запускаем отслеживание окончания работы тюнера в отдельной задаче, потому что на нём могут быть таймауты.
				Task task = new Task(() =>
				{
					// Polls the process once per second instead of blocking on it, and finishes
					// when the tuner exits.
					while (!tunerProcess.HasExited)
					{
						Thread.Sleep(1000);
					}
				});
				// The continuation is attached before task.Start, so it runs after the polling
				// loop ends no matter how quickly the tuner exits.
				task.ContinueWith(t =>
				{
					// If the processor was removed while the tuner ran, no reconnect is attempted.
					if (instrument.MsdProcessor == null)
						return;
					EventsLogger.Info("GlobalCommands", @"Тюнер завершил работу. Подключаем МСД.");
					dispatcher.BeginInvoke(new Action(() =>				// Через диспетчер, потому что коннект и вызов связаны с интерфейсными элементами.
						{
							instrument.MsdProcessor.Connect(
								new IPAddress(profile.Connection.MsdAddress).ToString(),
								profile.Connection.MsdPort);
						}));
					// Connect is only posted with BeginInvoke, so this loop waits up to ten
					// one-second sleeps for IsMsdPresent. It then moves on whether or not the
					// device appeared.
					for (int i = 0; i < 10 && !instrument.IsMsdPresent; i++)
					{
						Thread.Sleep(1000);
					}
					dispatcher.BeginInvoke(new Action(() =>				// Через диспетчер, потому что коннект и вызов связаны с интерфейсными элементами.
						{
							// Restarts the method on the UI thread, passing whether the GC side is
							// connected.
							instrument.MsdProcessor.RunMethod(instrument.IsGCConnected);
						}));
				});
				task.Start();
			});
		}

		private static bool StartMsdTunerCanExecute(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			// Enabled only for an IMsdSupport instrument without a SetupStart stage.
			return profile != null && profile.Instrument is IMsdSupport &&
				   profile.Instrument.Stage.All(s => s != InstrumentStage.SetupStart);
		}

		/// <summary>
		/// Запуск откачки шлюза МСД.
		/// </summary>
		public static ICommand MsdGatewayPumping
		{
			get
			{
				if (_msdGatewayPumoing == null)
					_msdGatewayPumoing = new SimpleCommand(Resources.GlobalCommands_MsdGatewayPumoing, MsdGatewayPumpingExecuted, MsdGatewayPumingCanExecute);
				return _msdGatewayPumoing;
			}
		}

		private static bool MsdGatewayPumingCanExecute(ICommand command, object param)
		{
			return true;
		}

		private static void MsdGatewayPumpingExecuted(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null) return;

			IMsdSupport instrument = profile.Instrument as IMsdSupport;
			// Starts the vacuum interlock only when the processor exists and has not already
			// started it, so repeated clicks do not restart it.
			if (instrument == null || instrument.MsdProcessor == null || instrument.MsdProcessor.IsVacuumInterlockStarted)
				return;

			instrument.MsdProcessor.StartVacuumInterLock();

		}

		public static ICommand MsdStop
		{
			get
			{
				return _msdStop ??  (_msdStop = new SimpleCommand(Resources.GlobalCommands_MsdStop, MsdStopExecuted, MsdStopCanExecite));
			}
		}

		private static bool MsdStopCanExecite(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			// Enabled for any IMsdSupport instrument, regardless of stage or connection.
			return (profile != null && profile.Instrument is IMsdSupport);
		}

		private static void MsdStopExecuted(ICommand command, object param)
		{
			ContentHostingService.Confirm(Resources.GlobalCommands_MsdStopExecuted,
			 () =>
			 {
				 Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
				 if (profile == null)
					 return;
				 IMsdSupport instrument = profile.Instrument as IMsdSupport;
				 // After confirmation, the stop is sent only when the MSD is reported present;
				 // otherwise the command does nothing.
				 if (instrument == null || !instrument.IsMsdPresent)
					 return;
				 instrument.MsdProcessor.StopMsd();
			 });
		}

		/// <summary>
		/// Изменяет время анализа.
		/// </summary>
		public static ICommand ChangeAnalysisTime
		{
			get
			{
				return _changeAnalysisTime ?? (_changeAnalysisTime =
							  new SimpleCommand(Resources.ModePageEx_ChangeAalysisTime, ChangeAnalysisTimeExecuted, ChangeAnalysisTiumeCanExecute)
							  );
			}
		}

		private static bool ChangeAnalysisTiumeCanExecute(ICommand arg1, object arg2)
		{
			if (ProfileManager.Instance.ActiveProfile != null && ProfileManager.Instance.ActiveProfile.Instrument != null)
			{
				// Unlike Stop or Diagnostic, changing the analysis time requires a SetupStart
				// stage to be present, every task manager to be idle and the scheduler not to be
				// busy.
				if (ProfileManager.Instance.ActiveProfile.Instrument.Stage.Any(s => s == InstrumentStage.SetupStart))
				{
					if (ProfileManager.Instance.ActiveProfile.TaskManagers.All(tm => !tm.IsBusy))
						return !ProfileManager.Instance.ActiveProfile.SchedulerManager.IsBusy;
				}
			}
			return false;
		}

		private static void ChangeAnalysisTimeExecuted(ICommand arg1, object arg2)
		{
			// The editor starts with the instrument's current analysis time, read with the same
			// argument 1 that the confirm callback later passes to ChangeAnalysisTime.
			DoubleTextBox editor = new DoubleTextBox
							{
								Value = ProfileManager.Instance.ActiveProfile.Instrument.GetAnalysisTime(1),
								HorizontalAlignment = HorizontalAlignment.Center,
								Width = 50
							};
			// The editor appears inside the confirmation, and its Value is read only when the user
			// accepts, so edits made in the dialog are what gets applied.
			ContentHostingService.Confirm(Resources.ModePageExternalControl_CommandChangeAnalysisTime,
				() => ProfileManager.Instance.ActiveProfile.ChangeAnalysisTime(editor.Value, 1),
				null, editor);
		}

		/// <summary>
		/// Открытие справки для текущей страницы.
		/// </summary>
		public static ICommand CommandHelp
		{
			get
			{
				return _commandHelp ??
					   (_commandHelp = new SimpleCommand(Resources.GlobalCommands_CommandHelp, CommandHelpExecuted, CommandHelpCanExecute));
			}
		}

		private static void CommandHelpExecuted(ICommand command, object param)
		{
			try
			{
				// Takes the first visible UserControl among the registered pages; if it is not an
				// IPanelPage, no help opens.
				IPanelPage page = PageManager.Pages.OfType<UserControl>().FirstOrDefault(p => p.IsVisible) as IPanelPage;
				if (page == null) return;

				string uri = page.CurrentHelpKey;

				string helpBrowserPath = RegistryHelper.BrowserPath;

				// A missing or nonexistent help browser path shows the not-installed message
				// instead of starting a process.
				if (string.IsNullOrEmpty(helpBrowserPath) || !File.Exists(helpBrowserPath))
				{
					ContentHostingService.ShowMessage(Resources.GlobalCommands_HelpNotInstalled);
					return;
				}
				Process.Start(helpBrowserPath, uri);
			}
			catch (Exception e)
			{
				// Any failure while locating the page or starting the browser is logged with this
				// fixed identifier string instead of reaching the caller.
				EventsLogger.Error("GlobalCommands", e, "{9AD2891B-FE10-46CF-BB53-CD0A7E403893}");
			}
		}

		private static bool CommandHelpCanExecute(ICommand command, object param)
		{
			return true;
		}

		public static ICommand CommandVersionsInfo
		{
			get
			{
				return _commandVersionsInfo ?? (_commandVersionsInfo = new SimpleCommand("CommandVersionsInfo", CommandVersionsInfoExecuted, CommandVersionsInfoCanExecute));
			}
		}

		private static void CommandVersionsInfoExecuted(ICommand command, object param)
		{
			try
			{
				string helpBrowserPath = RegistryHelper.BrowserPath;
				if (string.IsNullOrEmpty(helpBrowserPath) || !File.Exists(helpBrowserPath))
				{
					ContentHostingService.ShowMessage(Resources.GlobalCommands_HelpNotInstalled);
					return;
				}
				// Starts the same help browser with a version-info switch; any exception is
				// swallowed.
				Process.Start(helpBrowserPath, "/VersionInfo");
			}
			catch
			{
				// ignored
			}
		}

		private static bool CommandVersionsInfoCanExecute(ICommand command, object param)
		{
			return true;
		}

		public static ICommand CommandExit
		{
			get
			{
				// The exit command has an empty label and no canExecute delegate.
				return _commandExit ?? (_commandExit = new SimpleCommand("", CommandExitExecuted));
			}
		}

		private static void CommandExitExecuted(ICommand arg1, object arg2)
		{
			Close();
		}

		private static void Close()
		{
			// Closes the first PanelWindow among the application's windows; with none open the
			// call is a no-op. It needs Application.Current to be non-null.
			PanelWindow mainWindow = Application.Current.Windows.OfType<PanelWindow>().FirstOrDefault();
			if (mainWindow == null)
				return;
			mainWindow.Close();
		}

		public static ICommand CommandChangeLocale
		{
			get
			{
				return _commandChangeLocale ?? (_commandChangeLocale = new SimpleCommand("Change language", CommandChangeLocaleExecuted, CommandChangeLocaleCanExecute));
			}
		}

		private static void CommandChangeLocaleExecuted(ICommand command, object param)
		{
			ContentHostingService.Show(new ChangeLocaleControl());
		}

		private static bool CommandChangeLocaleCanExecute(ICommand command, object param)
		{
			// With no active profile the language can always be changed.
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return true;

			// A busy scheduler, any busy task manager or an instrument in SetupStart blocks the
			// language change.
			if (profile.SchedulerManager.IsBusy || profile.TaskManagers.Any(tm => tm.IsBusy))
				return false;
			if (profile.Instrument != null && profile.Instrument.Stage.Any(s => s == InstrumentStage.SetupStart))
				return false;
			return true;
		}

		#endregion //Methods

		#region DEBUG

		/// <summary>
		/// Показ размера памяти программы.
		/// </summary>
		public static ICommand CommandShowMemory
		{
			get
			{
				return _commandShowMemory ?? (_commandShowMemory = new SimpleCommand("CommandShowMemory", CommandShowMemoryExecuted, CommandShowMemoryCanExecute));
			}
		}

		private static void CommandShowMemoryExecuted(ICommand command, object param)
		{
			// Subscribes or unsubscribes ShowMemorySize according to the flag, so two executions
			// leave the event as it was at the start.
			if (_showMemoryFlag)
				MemoryWatcher.OnMemorySizeUpdated -= ShowMemorySize;
			else
				MemoryWatcher.OnMemorySizeUpdated += ShowMemorySize;

			// Raises an EmergencyException through PanelThreadHelper.InvokeEx before the flag
			// flips; if that exception reaches this method, _showMemoryFlag stays unchanged even
			// though the subscription above has already switched.
			PanelThreadHelper.InvokeEx(() => { throw new EmergencyException(); });
			_showMemoryFlag = !_showMemoryFlag;
		}

		private static bool CommandShowMemoryCanExecute(ICommand command, object param)
		{
			return true;
		}

		private static void ShowMemorySize(double d)
		{
			// Ignores the event argument and reads MemoryWatcher.GetMemorySize again, formatting
			// to two decimals; a size of 123.456 shows as "123.46 MB" in a red popup.
			PanelThreadHelper.Invoke(() => PopupMessageService.ShowMessage(
				string.Format("{0:f2} MB", MemoryWatcher.GetMemorySize()), AlertLogLevel.Red));
		}

		public static ICommand CommandRestart
		{
			get
			{
				return _commandRestart ?? (_commandRestart = new SimpleCommand("CommandRestart", CommandRestartExecuted, CommandRestartCanExecute));
			}
		}

		private static void CommandRestartExecuted(ICommand command, object param)
		{
			// Hands a null argument to EmergencyRestartHelper.Restart.
			EmergencyRestartHelper.Restart(null);
		}

		private static bool CommandRestartCanExecute(ICommand command, object param)
		{
			return true;
		}

		/// <summary>
		/// Показ версий приборов.
		/// </summary>
		public static ICommand CommandShowVersions
		{
			get
			{
				return _commandShowVersions ?? (_commandShowVersions = new SimpleCommand("CommandShowVersions", CommandShowVersionsExecuted, CommandShowVersionsCanExecute));
			}
		}

		private static void CommandShowVersionsExecuted(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null || profile.Instrument == null || !profile.Instrument.IsConnected)
				return;

			StringBuilder sb = new StringBuilder();
			// Shows one line per UnitVersion from the connected instrument, using each version's
			// ToString, in a single message.
			foreach (UnitVersion version in profile.Instrument.GetVersions())
			{
				sb.AppendLine(version.ToString());
			}
			MessageHelper.ShowMessage(sb.ToString(), Ph.P());
		}

		private static bool CommandShowVersionsCanExecute(ICommand command, object param)
		{
			return ProfileManager.Instance.ActiveProfile != null && ProfileManager.Instance.ActiveProfile.Instrument != null
				   && ProfileManager.Instance.ActiveProfile.Instrument.IsConnected;
		}

		private static void RunFar(string logFile)
		{
			RunFar(info => info.Arguments = string.Format("-v \"{0}\"", logFile));
		}

		private static void RunFar(Action<ProcessStartInfo> adjustArguments)
		{
			// Looks for the install folder first in the 64-bit registry view under InstallDir_x64,
			// then in the 32-bit view under InstallDir.
			string path = RegistryHelper.GetValue<string>(RegistryView.Registry64, @"Software\Far Manager", "InstallDir_x64");
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
				path = RegistryHelper.GetValue<string>(RegistryView.Registry32, @"Software\Far Manager", "InstallDir");
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
				path = Path.Combine(Path.GetDirectoryName(RegistryHelper.BrowserPath ?? "") ?? "", @"utils\Far");
			if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
			{
				string farPath = Path.Combine(path, "Far.exe");
				if (File.Exists(farPath))
				{
					ProcessStartInfo info = new ProcessStartInfo
					{
						FileName = farPath,
						UseShellExecute = true,
						WindowStyle = ProcessWindowStyle.Maximized
					};
					// The caller's callback runs after the defaults are set, so it can change
					// Arguments or any other start setting before the process launches.
					adjustArguments(info);
					Process.Start(info);
					return;
				}
			}
			// Reached when no candidate folder exists or the executable is absent from the chosen
			// folder.
			MessageHelper.PopupMessage("Far не установлен.", Ph.P(), AlertLogLevel.Red);
		}

		public static ICommand CommandLogInFar
		{
			get
			{
				return _commandLogInFar ?? (_commandLogInFar = new SimpleCommand("CommandLogInFar", CommandLogInFarExecuted, CommandLogInFarCanExecute));
			}
		}

		private static void CommandLogInFarExecuted(ICommand command, object param)
		{
			// Opens the current log file through the quoted-path overload of RunFar.
			RunFar(GlobalLogWrapper.Current.GetCurrentLogFile());
		}

		private static bool CommandLogInFarCanExecute(ICommand command, object param)
		{
			return true;
		}

		public static ICommand CommandShowOccupators
		{
			get
			{
				return _commandShowOccupators ?? (_commandShowOccupators = new SimpleCommand("CommandShowOccupators", CommandShowOccupatorsExecuted, CommandShowOccupatorsCanExecute));
			}
		}

		private static void CommandShowOccupatorsExecuted(ICommand command, object param)
		{
			// The whole lookup runs on a worker thread because it makes network queries and
			// resolves names; the UI is touched only through popups and the final Invoke.
			PanelThreadHelper.QueueUserWorkItem(() =>
			{
				MessageHelper.PopupMessage("Поиск", Ph.P(), AlertLogLevel.Green);
				// Uses the selected profile and checks both its GC address and its MSD address.
				Profile.Profile currentProfile = ProfileManager.Instance.Profiles.FirstOrDefault(p => p.IsSelected);
				if (currentProfile == null)
					return;

				IPAddress ipGC = new IPAddress(currentProfile.Connection.Address);
				IPAddress ipMSD = new IPAddress(currentProfile.Connection.MsdAddress);

				// Each query may return null or an empty array, and either case adds no section to
				// the message.
				IPEndPoint[] ipGCEndPoints = GlobalCommandsExecutor.GetOccupyedConnection(ipGC);
				IPEndPoint[] ipMSDEndPoints = GlobalCommandsExecutor.GetOccupyedConnection(ipMSD);

				StringBuilder message = new StringBuilder();
				if (ipGCEndPoints != null && ipGCEndPoints.Length != 0)
				{
					message.AppendLine(string.Format("Газовый хроматограф {0} занимают:", ipGC));
					foreach (IPEndPoint point in ipGCEndPoints)
						message.AppendLine(string.Format("{0} - {1}", point, DnsHelper.GetComputerName(point.Address)));
				}
				if (ipMSDEndPoints != null && ipMSDEndPoints.Length != 0)
				{
					message.AppendLine(string.Format("МСД {0} занимают:", ipMSD));
					foreach (IPEndPoint point in ipMSDEndPoints)
						message.AppendLine(string.Format("{0} - {1}", point, DnsHelper.GetComputerName(point.Address)));
				}
				// If neither device is occupied, the method returns without showing a result
				// message.
				if (message.Length == 0)
					return;

				// An empty popup is sent before the full list is shown, on the UI thread through
				// Invoke.
				MessageHelper.PopupMessage(string.Empty, Ph.P(), AlertLogLevel.Green);
				PanelThreadHelper.Invoke(() => MessageHelper.ShowMessage(message.ToString(), Ph.P()));
			});
		}

		private static bool CommandShowOccupatorsCanExecute(ICommand command, object param)
		{
			return true;
		}

		public static ICommand ShowServers
		{
			get
			{
				return _showServers ?? (_showServers = new SimpleCommand("ShowServers", ShowServersExecuted, ShowServersCanExecute));
			}
		}

		private static void ShowServersExecuted(ICommand command, object param)
		{
			// Server discovery and name resolution run on a worker thread; all exceptions are
			// swallowed, and an empty result returns silently.
			PanelThreadHelper.QueueUserWorkItem(() =>
			{
				try
				{
					MessageHelper.PopupMessage("Поиск", Ph.P(), AlertLogLevel.Green);
					IPAddress[] servers = GlobalCommandsExecutor.GetServers();
					if (servers == null || servers.Length < 1)
						return;

					StringBuilder message = new StringBuilder();
					servers.ProcessAll(s => message.AppendLine(string.Format("{0} - {1}", s, DnsHelper.GetComputerName(s))));

					// Shows the list on the UI thread first, then sends an empty green popup.
					PanelThreadHelper.Invoke(() => MessageHelper.ShowMessage(message.ToString(), Ph.P()));
					MessageHelper.PopupMessage(string.Empty, Ph.P(), AlertLogLevel.Green);
				}
				catch
				{
					// ignored
				}
			});
			
		}

		private static bool ShowServersCanExecute(ICommand command, object param)
		{
			return true;
		}

		/// <summary>
		/// Освобожнение подключения у выделенного прибора.
		/// </summary>
		public static ICommand CommandFreeConnection
		{
			get
			{
				return _commandFreeConnection ?? (_commandFreeConnection = new SimpleCommand("CommandFreeConnection",CommandFreeConnectionExecuted, CommandFreeConnectionCanExecute));
			}
		}

		private static void CommandFreeConnectionExecuted(ICommand command, object param)
		{
			// Runs on the calling thread. It releases the selected profile's GC and MSD
			// connections one after the other, and each gets a line only if its release succeeded.
			Profile.Profile currentProfile = ProfileManager.Instance.Profiles.FirstOrDefault(p => p.IsSelected);
			if (currentProfile == null)
				return;
			IPAddress ipGC = new IPAddress(currentProfile.Connection.Address);
			IPAddress ipMSD = new IPAddress(currentProfile.Connection.MsdAddress);

			bool freedGC = GlobalCommandsExecutor.ReleaseConnection(ipGC);
			bool freedMSD = GlobalCommandsExecutor.ReleaseConnection(ipMSD);

			StringBuilder message = new StringBuilder();
			if (freedGC)
				message.AppendLine(string.Format("Хроматограф {0} освобождён", ipGC));
			if (freedMSD)
				message.AppendLine(string.Format("МСД {0} освобождён", ipMSD));
			// When neither release succeeds, a single no-response line is shown instead.
			if (message.Length == 0)
				message.AppendLine("Нет отклика");
			MessageHelper.PopupMessage(message.ToString(), Ph.P(), AlertLogLevel.Red);
		}

		private static bool CommandFreeConnectionCanExecute(ICommand command, object param)
		{
			return true;
		}

		/// <summary>
		/// Запуск диагностики МСД.
		/// </summary>
		public static ICommand MsdStartDiagnosticsCommand
		{
			get
			{
				return _msdStartDiagnosticsCommand ?? (_msdStartDiagnosticsCommand = new SimpleCommand("MsdStartDiagnosticsCommand",
														 MsdStartDiagnosticsCommandExecuted, MsdStartDiagnosticsCommandCanExecute));
			}
		}

		private static void MsdStartDiagnosticsCommandExecuted(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return;

			IMsdSupport instrument = profile.Instrument as IMsdSupport;
			if(instrument == null)
				return;

			// Only works when the processor's Msd is the concrete Welnovel.Msd.Communication.Msd
			// type; anything else makes the command a no-op.
			Welnovel.Msd.Communication.Msd mass = instrument.MsdProcessor.Msd as Welnovel.Msd.Communication.Msd;
			if (mass == null)
				return;

			MsdDiagnosticsHelper.Control.Header = Resources.GlobalCommands_MsdStartDiagnostics;
			// IsSkipErrors is set on the shared QueueExecutor before the run starts, and it stays
			// set afterwards.
			QueueExecutor.Instance.IsSkipErrors = true;
			
			// Runs the default report tests except those that are SystemTest instances. The queue
			// state is built from the device, a tune looked up by a fixed key and true.
			QueueExecutor.Instance.RunAsync(ReportTest.DefaultQueueItems.Where(t=>!(t is SystemTest)), new QueueState(mass, mass.Tunes["<E+>", true], true));
		}

		private static bool MsdStartDiagnosticsCommandCanExecute(ICommand command, object param)
		{
			// Disabled while the shared QueueExecutor is running, which keeps a second diagnostics
			// run from starting on top of one already in progress.
			return !QueueExecutor.Instance.IsRunning;
		}

		/// <summary>
		/// Запуск программы настройки МСД.
		/// </summary>
		public static ICommand StartMsdSettingsCommand
		{
			get
			{
				return _startMsdSettingsCommand ?? (_startMsdSettingsCommand = new SimpleCommand("StartMsdSettingsCommand",
														 StartMsdSettingsCommandExecuted, StartMsdSettingsCommandCanExecute));
			}
		}

		private static void StartMsdSettingsCommandExecuted(ICommand command, object param)
		{
			ContentHostingService.Confirm(Resources.GlobalCommands_StartMsdTunerExecuted, () =>
			{
				// The settings program is the file of the assembly that defines TunerAppConfig, so
				// its path comes from the loaded assembly rather than from the registry.
				Assembly controlsAssembly = Assembly.GetAssembly(typeof(TunerAppConfig));
				string tuner = controlsAssembly.Location;
				if (!File.Exists(tuner))
				{
					ContentHostingService.ShowMessage(Resources.GlobalCommands_StartMsdTunerNotInstalled);
					return;
				}
				// The dispatcher is captured before the work is posted; the reconnect later goes
				// through it, while the final reset goes through PanelThreadHelper.
				Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
				PanelThreadHelper.BeginInvoke(() =>
				{
					Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
					IMsdSupport instrument = profile?.Instrument as IMsdSupport;
					if (instrument == null) 
						return;
					EventsLogger.Info("GlobalCommands", @"Запуск тюнера. Отключаем МСД.");
					instrument.MsdProcessor.Disconnect();
					string arguments = string.Format("/ip={0} {1}", new IPAddress(profile.Connection.MsdAddress), GlobalFlagsManager.Instance.GodMode ? "/expert" : null );
					if (Settings.Default.ForceGraph)
						arguments += " /force_draw_image";
					Process tunerProcess = Process.Start(tuner, arguments);
					if (tunerProcess == null) return;

					// Запускаем отслеживание окончания работы тюнера в отдельной задаче, потому что на нём могут быть таймауты.
					Task task = new Task(() =>
					{
						while (!tunerProcess.HasExited)
						{
							Thread.Sleep(1000);
						}
					});
					task.ContinueWith(t =>
					{
						if (instrument.MsdProcessor == null) return;
						EventsLogger.Info("GlobalCommands", @"Тюнер завершил работу. Подключаем МСД.");
						dispatcher.BeginInvoke(new Action(() => // Через диспетчер, потому что коннект и вызов связаны с интерфейсными элементами.
						{
							instrument.MsdProcessor.Connect(
								new IPAddress(profile.Connection.MsdAddress).ToString(),
								profile.Connection.MsdPort);
						}));
						// Waits up to ten seconds for the device to report present after the
						// posted Connect, then moves on either way.
						for (int i = 0; i < 10 && !instrument.IsMsdPresent; i++)
						{
							Thread.Sleep(1000);
						}
                            
						PanelThreadHelper.BeginInvoke(() => // Через диспетчер, потому что коннект и вызов связаны с интерфейсными элементами.
						{
							// Resets the mode control before restarting the method, a step the
							// first tuner command does not take.
							instrument.MsdProcessor.ResetModeControl();
							instrument.MsdProcessor.RunMethod(instrument.IsGCConnected);
						});
					});
					task.Start();
				});
			});
		}

		private static bool StartMsdSettingsCommandCanExecute(ICommand command, object param)
		{
			return true;
		}

		/// <summary>
		/// Установка защиты.
		/// </summary>
		public static ICommand CommandSetProtection
		{
			get
			{
				return _commandSetProtection ?? (_commandSetProtection = new SimpleCommand(Resources.GlobalCommands_CommandSetProtection, CommandSetProtectionExecuted, CommandSetProtectionCanExecute));
			}
		}

		private static void CommandSetProtectionExecuted(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return;

			IProtectionSupport instrument = profile.Instrument as IProtectionSupport;
			if (instrument == null)
				return;

			// The date control is created on the calling thread, before the work moves to a worker
			// thread.
			EnterDateControl dateControl = new EnterDateControl();
			PanelThreadHelper.QueueUserWorkItem(() =>
			{
				ManualResetEvent show = null;
				// Show runs on the UI thread and hands back a ManualResetEvent that the worker
				// then waits on.
				PanelThreadHelper.Invoke(()=> show = ContentHostingService.Show(dateControl));
				// Blocks the worker, not the UI thread, until the date dialog signals completion;
				// the dialog stays responsive during the wait.
				show.WaitOne();
				PanelThreadHelper.Invoke(() =>
				{
					if (!dateControl.IsValid)
						return;
					DateTime date = dateControl.DateTime;
					// The chosen date is read on the UI thread, then sent to the instrument from
					// another worker, so a slow device call does not stall the interface.
					PanelThreadHelper.QueueUserWorkItem(() =>
					{
						instrument.SetProtection(date);
					});
				});
			});
		}

		private static bool CommandSetProtectionCanExecute(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			// Setting protection requires god mode, an IProtectionSupport instrument and
			// protection not already active; the remove command below requires it active.
			return GlobalFlagsManager.Instance.GodMode && profile != null && profile.Instrument is IProtectionSupport && !((IProtectionSupport)profile.Instrument).IsProtectionActive;
		}

		/// <summary>
		/// Снятие защиты.
		/// </summary>
		public static ICommand CommandRemoveProtection
		{
			get
			{
				return _commandRemoveProtection ?? (_commandRemoveProtection = new SimpleCommand(Resources.GlobalCommands_CommandRemoveProtection, CommandRemoveProtectionExecuted, CommandRemoveProtectionCanExecute));
			}
		}

		private static void CommandRemoveProtectionExecuted(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return;

			IProtectionSupport instrument = profile.Instrument as IProtectionSupport;
			if (instrument == null)
				return;

			ContentHostingService.CheckPassword(Resources.GlobalCommands_CommandRemoveProtectionExecuted, (s) =>
			{
				PanelThreadHelper.QueueUserWorkItem(() =>
				{
					PanelThreadHelper.QueueUserWorkItem(() =>
					{
						long code;
						// The entered text must parse as a long; anything else, including an empty
						// string, shows a red popup on the UI thread.
						if (long.TryParse(s, out code))
						{
                            // BitConverter.GetBytes gives the code's eight bytes in machine byte
                            // order; on a little-endian machine 258 becomes 02 01 00 00 00 00 00
                            // 00.
                            instrument.RemoveProtection(BitConverter.GetBytes(code));
						}
						else
							PanelThreadHelper.Invoke(() => MessageHelper.PopupMessage("Wrong code", Ph.P(), AlertLogLevel.Red));
					});
				});
			});
		}

		private static bool CommandRemoveProtectionCanExecute(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			// Mirror of the set-protection check: god mode and an IProtectionSupport instrument
			// whose protection is already active.
			return GlobalFlagsManager.Instance.GodMode && profile != null && profile.Instrument is IProtectionSupport && ((IProtectionSupport)profile.Instrument).IsProtectionActive;
		}

		/// <summary>
		/// Выделение большого блока памяти.
		/// </summary>
		public static ICommand CommandEatMemory
		{
			get
			{
				return _commandEatMemory ?? (_commandEatMemory = new SimpleCommand("CommandEatMemory", CommandEatMemoryExecuted, CommandEatMemoryCanExecute));
			}
		}

		private static void CommandEatMemoryExecuted(ICommand command, object param)
		{
			// Allocates a new large array into the public static Memory field; each run replaces
			// the previous array, which then has no reference from here.
			Memory = new byte[838041600];

		}

		private static bool CommandEatMemoryCanExecute(ICommand command, object param)
		{
			return true;
		}

		public static ICommand RebootGuiCommand
		{
			get
			{
				return _rebootGuiCommand ??
					 (_rebootGuiCommand = new SimpleCommand("RebootGuiCommand", RebootGuiCommandExecuted, RebootGuiCommandCanExecute));
			}
		}

		private static void RebootGuiCommandExecuted(ICommand command, object param)
		{
			RebootGui();
		}

		private static bool RebootGuiCommandCanExecute(ICommand command, object param)
		{
			return true;
		}

		#endregion //DEBUG
        #region Service

        public static void RebootGui()
		{
		}
        #endregion
        #region Malina Updated
        public static ICommand MalinaUpdateCommand
        {
            get
            {
                // Enabled at all times; the update runs only when the active instrument implements
                // IMalinaUpdater.
                return _malinaUpdateCommand ?? (_malinaUpdateCommand = new SimpleCommand(
                    "Обновить ПО тачскрина ГХ", MalinaUpdateCommandExecuted,
                                                                           MalinaUpdateCommandCanExecute));
            }
        }

        private static void MalinaUpdateCommandExecuted(ICommand command, object param)
        {
			// The null-conditional chain makes the command do nothing when there is no active
			// profile or the instrument does not implement IMalinaUpdater.
			var gc = ProfileManager.Instance.ActiveProfile?.Instrument as IMalinaUpdater;
			gc?.UpdateGcTouch();
        }

        private static bool MalinaUpdateCommandCanExecute(ICommand command, object param)
        {
            return true;
        }

        public static ICommand UpdateMsdTouch
        {
            get
            {
                return _updateMsdTouch ?? (_updateMsdTouch = new SimpleCommand(
                    "Обновить ПО тачскрина МСД", UpdateMsdTouchExecuted,
                                                                           UpdateMsdTouchCanExecute));
            }
        }

        private static void UpdateMsdTouchExecuted(ICommand command, object param)
        {
            // Same pattern as the GC update, but calls UpdateMsdTouch on the same interface.
            var msd = ProfileManager.Instance.ActiveProfile?.Instrument as IMalinaUpdater;
            msd?.UpdateMsdTouch();
        }

        private static bool UpdateMsdTouchCanExecute(ICommand command, object param)
        {
            return true;
        }
        #endregion

		#region Trial provokation

		public static ICommand CommandEnterActivationCodeCommand
		{
			get
			{
				return _commandEnterActivationCodeCommand ??
					(_commandEnterActivationCodeCommand = new SimpleCommand(Resources.GlobalCommands_CommandEnterActivationCodeCommand, CommandEnterActivationCodeCommandExecuted,
							 CommandEnterActivationCodeCommandCanExecute));
			}
		}

		private static void CommandEnterActivationCodeCommandExecuted(ICommand command, object param)
		{
			// Calls TrialProvokation only when the active instrument implements ITrialSupport;
			// otherwise nothing happens.
			var gc = ProfileManager.Instance.ActiveProfile?.Instrument as ITrialSupport;
			gc?.TrialProvokation();
		}

		private static bool CommandEnterActivationCodeCommandCanExecute(ICommand command, object param)
		{
			Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
			// A null profile makes the pattern test false, so the command is disabled when no
			// profile is active.
			return profile?.Instrument is ITrialSupport;
		}

		#endregion
    }
}
