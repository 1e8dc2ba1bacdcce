/*
 * Holds the tuner's application-wide state: feature flags, the connected Msd, the current tune,
 * the property collections and the config. Changes are rebroadcast through MessageAggregator, so
 * pages react to messages instead of holding references. Assigning Msd unhooks and disposes the
 * old instance, hooks the new one's events and loads its starting tune. It then publishes the new
 * Msd, Status, Diagnostic and CanMsdRecieve values. Grid edits live in PropertyItems, and SaveTune
 * and CanDiscardTune copy them into the current Tune before saving or comparing. The static
 * constructor loads the config and favourites, wires QueueExecutor events to topics and applies
 * command-line switches, which may open a connection on a background task.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Logger;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;
using Welnovel.Msd.Tuner.PropertyGrid;
using Welnovel.UI.Chart;

namespace Welnovel.Msd.Tuner
{
    using System;
    using Pages;
    using AutoTune;
    using AutoTune.Helpers;
    using Helpers;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using System.Collections.Generic;

    internal static class Globals
    {
        #region for MessageAggregator.Topics

        /// <summary>
        /// Topic strings passed with bool payloads to MessageAggregator.Publish; the running,
        /// scanning and can-receive flags are all bool, so subscribers tell them apart only by
        /// these topics.
        /// </summary>
        public const string RunningTopic = "Running";
        public const string ScanningTopic = "Scanning";
        public const string CanMsdRecieveTopic = "CanMsdRecieve";

        #endregion for MessageAggregator.Topics

        #region Feature

        private static Features _features;
        public static Features Features
        {
            get { return _features; }
            set
            {
                // Assigning the same flags publishes nothing; only a real change reaches
                // subscribers.
                if (_features == value)
                {
                    return;
                }

                _features = value;
                MessageAggregator.Publish(value);
            }
        }

        /// <summary>
        /// True whenever the Expert bit is set, whatever other bits are present; for example
        /// Expert|Config still counts as expert.
        /// </summary>
        public static bool IsExpert
        {
            get { return Features.HasFlag(Features.Expert); }
        }

        #endregion Feature

        #region Msd

        /// <summary>
        /// One PropertyItems instance shared by the whole app. AllProperties is kept sorted by
        /// Order through the VisibilityChanged hook in the static constructor.
        /// </summary>
        public static readonly PropertyItems PropertyItems = new PropertyItems();
        public static readonly ObservableCollection<PropertyItem> AllProperties = new ObservableCollection<PropertyItem>();
        /// <summary>
        /// Static initializers run in textual order, so PropertyItems must stay declared above this
        /// list, which reads three of its items. These defaults are replaced in the static
        /// constructor when the config holds favourite ids.
        /// </summary>
        public static readonly ObservableCollection<PropertyItem> FavProperties = new ObservableCollection<PropertyItem>
         {
             PropertyItems.ForeVacuum,
             PropertyItems.IonSourceTemperature,
             PropertyItems.TransferLineTemperature,
         };

        /// <summary>
        /// Assigned once in the static constructor from the loaded config file.
        /// </summary>
        public static readonly TunerAppConfig TunerAppConfig;
        /// <summary>
        /// False with no Msd. While scanning it is true even though the queue is running; otherwise
        /// it is true only when the queue is idle. For example IsRunning true with IsScanning false
        /// gives false.
        /// </summary>
        public static bool CanMsdRecieve
        {
            get
            {
                if (Msd == null)
                {
                    return false;
                }

                if (QueueExecutor.IsScanning)
                {
                    return true;
                }
                return !QueueExecutor.IsRunning;
            }
        }

        private static Communication.Msd _msd;
        public static Communication.Msd Msd
        {
            get { return _msd; }
            set
            {
                // PropertyItems gets the value before the equality check, so it is updated even
                // when the same Msd is assigned again.
                PropertyItems.Msd = value;
                if (_msd == value)
                {
                    return;
                }

                // The old instance is unhooked before it is disposed, so late events from it
                // cannot reach handlers that read the current Msd.
                if (_msd != null)
                {
                    var msd = _msd;
                    msd.Status.PropertyChanged -= OnMsdPropertyChanged;
                    msd.PropertyChanged -= OnMsdPropertyChanged;
                    msd.ScanBuilded -= OnMsdScanBuilded;
                    msd.Dispose();
                }
                _msd = value;
                if (value != null)
                {
                    value.Status.PropertyChanged += OnMsdPropertyChanged;
                    value.PropertyChanged += OnMsdPropertyChanged;
                    value.ScanBuilded += OnMsdScanBuilded;

                    // _msd is already set, so the Tune setter normalizes the key through this new
                    // instance. The tune stored under "<E+>" is used; if the lookup yields null, a
                    // blank tune carrying the instrument's serial id takes its place.
                    Tune = new KeyValuePair<string, Tune>("<E+>", value.Tunes["<E+>", true] ?? new Tune
                    {
                        InstrumentId = value.Connection.Identify.SerialId,
                    });
                }
                else
                {
                    // A null key and tune clear the current tune; the setter passes the null tune
                    // on to PropertyItems.
                    Tune = new KeyValuePair<string, Tune>(null, null);
                }

                if (value != null)
                {
                    var identify = value.Connection.Identify;
                    // When the identify flags include WaitingForRom, the UI goes to the ROM page
                    // before Initialize runs. Wpf.Invoke is used because this setter may run on
                    // the background connect task.
                    if (identify != null && identify.Flags.HasFlag(IdentifyFlags.WaitingForRom))
                    {
                        Wpf.Invoke(() =>
                        {
                            Navigate("Pages/RomPage.xaml");
                        });
                    }
                    value.Initialize();
                }
                // When disconnected, Status and Diagnostic are published as null with a null
                // topic, so subscribers receive a null rather than keeping stale objects.
                MessageAggregator.Publish(value);
                MessageAggregator.Publish(value != null ? value.Status : null, null);
                MessageAggregator.Publish(value != null ? value.Diagnostic : null, null);
                MessageAggregator.Publish(CanMsdRecieve, CanMsdRecieveTopic);
            }
        }

        private static KeyValuePair<string, Tune> _tune;
        public static KeyValuePair<string, Tune> Tune
        {
            get { return _tune; }
            set
            {
                // With an Msd, the key is made absolute through its tune store; without one it is
                // kept as given. Every assignment logs, updates PropertyItems and publishes, even
                // when the pair is unchanged.
                value = new KeyValuePair<string, Tune>(Msd != null ? Msd.Tunes.AbsolutizeKey(value.Key) : value.Key, value.Value);
                _tune = value;

                Log.Instance.Info($"TUNE: {_tune.Key}{Environment.NewLine}{_tune.Value}");
                PropertyItems.Tune = _tune.Value;
                MessageAggregator.Publish(_tune);
            }
        }

        /// <summary>
        /// Copies the grid's edits into the current Tune object and saves it. The store returns the
        /// key it used, and re-assigning Tune then updates the key and PropertyItems. Nothing
        /// happens without an Msd or a tune.
        /// </summary>
        public static void SaveTune()
        {
            var tune = Tune.Value;
            if (Msd == null || tune == null)
            {
                return;
            }

            PropertyItems.WriteToTune(tune);
            var key = Msd.Tunes.Save(tune, true);
            // Only an electron-ionization tune with polarity zero or above is also written to
            // Flash.Tune.
            if (tune.IonizationType == 'E' && tune.IonizationPolarity >= 0)
            {
                Msd.Flash.Tune = tune;
            }

            Tune = new KeyValuePair<string, Tune>(key, tune);
        }

        /// <summary>
        /// Returns true when leaving the current tune is allowed: no Msd or tune, edits equal to
        /// the stored copy, or the user answering Yes (after a save) or No. WriteToTune changes the
        /// current Tune object itself, so the edits are already copied into it before the user
        /// decides.
        /// </summary>
        public static bool CanDiscardTune()
        {
            if (Msd == null || Tune.Value == null)
            {
                return true;
            }

            PropertyItems.WriteToTune(Tune.Value);
            var now = Tune.Value;
            // If the key is not in the store, the comparison uses a blank tune with the same
            // instrument id and time stamp, so those two fields cannot be the difference.
            var old = Msd.Tunes[Tune.Key, false] ?? new Tune
            {
                InstrumentId = Tune.Value.InstrumentId,
                TimeStamp = Tune.Value.TimeStamp,
            };

            if (Equals(now, old))
            {
                return true;
            }

            var result = Wpf.ShowMessageBox(Tuner.Properties.Resources.Msg_SaveChanges, MessageBoxImage.Warning, MessageBoxButton.YesNoCancel);
            if (result == MessageBoxResult.Yes)
            {
                SaveTune();
            }
            // Yes and No both allow discarding; only Cancel returns false.
            return result != MessageBoxResult.Cancel;
        }

        #endregion Msd

        #region Navigate

        public static QueueExecutor QueueExecutor
        {
            get
            {
                return QueueExecutor.Instance;
            }
        }

        /// <summary>
        /// Resolved lazily from the main window's Frame and cached only once found. It returns null
        /// while the main window is not a MainWindow or has no navigation service. The
        /// LoadCompleted hook is attached once, when the service is first cached, and republishes
        /// each load event.
        /// </summary>
        private static NavigationService _navigationService;
        private static NavigationService NavigationService
        {
            get
            {
                if (_navigationService != null)
                {
                    return _navigationService;
                }

                var window = Application.Current.MainWindow as MainWindow;
                if (window == null)
                {
                    return null;
                }
                _navigationService = window.Frame.NavigationService;
                if (_navigationService == null)
                {
                    return null;
                }

                _navigationService.LoadCompleted += (object sender, NavigationEventArgs args) =>
                {
                    MessageAggregator.Publish(args);
                };

                return _navigationService;
            }
        }

        /// <summary>
        /// Stops whatever the queue executor is running before navigating, so no queue work
        /// continues across a page change. The uri is relative to the application. Callers coming
        /// from device events wrap this in Wpf.Invoke.
        /// </summary>
        public static bool Navigate(string uri, object data = null)
        {
            QueueExecutor.Cancel();
            return NavigationService.Navigate(new Uri(uri, UriKind.Relative), data);
        }

        private static void OnMsdScanBuilded(ScanBuilded scan)
        {
            MessageAggregator.Publish(scan);
        }

        /// <summary>
        /// Serves both Status and Msd PropertyChanged events, and the sender tells them apart.
        /// Events arriving after Msd is cleared are dropped. Any Status change republishes the
        /// whole Status, and a move to ShuttingDown sends the UI to the shutdown page. On the Msd
        /// itself only Diagnostic changes are forwarded.
        /// </summary>
        private static void OnMsdPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            var msd = Msd;
            if (msd == null)
            {
                return;
            }

            if (sender == msd.Status)
            {
                MessageAggregator.Publish(msd.Status);

                if (args.PropertyName == "Stage" && msd.Status.Stage == Stage.ShuttingDown)
                {
                    Wpf.Invoke(() =>
                    {
                        Navigate("Pages/ShutdownPage.xaml");
                    });
                }
            }
            else if (sender == msd)
            {
                if (args.PropertyName == "Diagnostic")
                {
                    MessageAggregator.Publish(msd.Diagnostic);
                }
            }
        }

        #endregion Navigate

        #region All Property

        /// <summary>
        /// Runs once before Globals is first used, after all field initializers above.
        /// </summary>
        static Globals()
        {
            {
                TunerAppConfig = AppConfig.Load(new TunerAppConfig());
                // Favourites are rebuilt in saved-id order, and each id is checked against the
                // Order of every item in every group. An id matching nothing is dropped, and one
                // matching several items adds them all. With no saved ids the three defaults stay.
                if (TunerAppConfig.MsdFavPropertyIds.Count > 0)
                {
                    FavProperties.Clear();
                    foreach (var id in TunerAppConfig.MsdFavPropertyIds)
                    {
                        foreach (var group in PropertyItems.Groups)
                        {
                            foreach (var item in group.Items)
                            {
                                if (item.Order == id)
                                {
                                    FavProperties.Add(item);
                                }
                            }
                        }
                    }
                }

                // Before saving, the favourite ids are rebuilt from FavProperties' current order,
                // so the list is never kept in step during the session.
                TunerAppConfig.OnSave += () =>
                {
                    TunerAppConfig.MsdFavPropertyIds = FavProperties.Select(item => item.Order).ToList();
                };

                // The config is written when the process exits.
                AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
                {
                    TunerAppConfig.Save();
                };
            }

            // Visibility changes are applied on the UI thread, and Keep inserts shown items into
            // AllProperties at their Order position or removes hidden ones.
            PropertyItems.VisibilityChanged += (item, isVisible) =>
            {
                Wpf.Invoke(() =>
                {
                    AllProperties.Keep(item, isVisible);
                });
            };

            #region log

            var log = Log.Instance;

            #endregion log

            #region QueueExecutor

            {
                // Each progress callback becomes one QueueProgress message.
                QueueExecutor.OnProgress += (state, item, step, phase) =>
                {
                    MessageAggregator.Publish(new QueueProgress(state, item, step, phase));
                };

                QueueExecutor.PropertyChanged += (sender, args) =>
                {
                    switch (args.PropertyName)
                    {
                        // A change in IsRunning also changes CanMsdRecieve, so both are published.
                        // Commands then re-query CanExecute on the UI thread.
                        case nameof(QueueExecutor.IsRunning):
                            MessageAggregator.Publish(QueueExecutor.IsRunning, RunningTopic);
                            MessageAggregator.Publish(CanMsdRecieve, CanMsdRecieveTopic);

                            Wpf.Invoke(CommandManager.InvalidateRequerySuggested);
                            break;

                        // Scanning changes CanMsdRecieve as well, but no command re-query is
                        // triggered here.
                        case nameof(QueueExecutor.IsScanning):
                            MessageAggregator.Publish(QueueExecutor.IsScanning, ScanningTopic);
                            MessageAggregator.Publish(CanMsdRecieve, CanMsdRecieveTopic);
                            break;
                    }
                };
            }

            #endregion QueueExecutor

            #region CommandLineParser

            {
                {
                    // The expert and config keys set their flags. With neither, Features stays 0,
                    // and assigning 0 through the setter would publish nothing because the value
                    // is unchanged, so the default is published directly.
                    var features = (Features)0;
                    if (CommandLineParser.HasKey("expert"))
                    {
                        features |= Features.Expert;
                    }
                    if (CommandLineParser.HasKey("config"))
                    {
                        features |= Features.Config;
                    }
                    if (features != 0)
                    {
                        Features = features;
                    }
                    else
                    {
                        MessageAggregator.Publish(Features);
                    }
                }

                {
                    // With an ip value, connecting runs on a thread-pool task at port 5300,
                    // wrapped in a CultureWrapper created here on the starting thread. If a tune
                    // key is also given, that tune replaces the default only when the store finds
                    // it. Any failure, including the connection itself, ends in an error box, and
                    // Msd stays unset if construction threw.
                    var hostname = CommandLineParser.GetValue<string>("ip", null);
                    if (!string.IsNullOrEmpty(hostname))
                    {
                        var cultureWrapper = new CultureWrapper();
                        Task.Factory.StartNew(() =>
                        {
                            cultureWrapper.Invoke(() =>
                            {
                                try
                                {
                                    Msd = new Communication.Msd(new ConnectionInfo(hostname, 5300), null);
                                    var file = CommandLineParser.GetValue<string>("tune", null);
                                    if (string.IsNullOrEmpty(file))
                                    {
                                        return;
                                    }

                                    var tune = Msd.Tunes[file, true];
                                    if (tune != null)
                                    {
                                        Tune = new KeyValuePair<string, Tune>(file, tune);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Wpf.ShowMessageBox(
                                        e.Message,
                                        MessageBoxImage.Error,
                                        MessageBoxButton.OK);
                                }
                            });
                        });
                    }

                    {
                        // The force_draw_image switch sets a static flag on BitmapCanvas for the
                        // whole process.
                        if (CommandLineParser.HasKey("force_draw_image"))
                        {
                            BitmapCanvas.IsForceDrawImage = true;
                        }
                    }
                }
            }


            #endregion CommandLineParser
        }

        #endregion All Property
    }
}
