/*
 * Backs the task panel: a list of queue names, Expert and Debug visibilities, and commands for
 * navigation, report folders, help and the about box. Queue names are rebuilt whenever a
 * FlashIonSource message arrives, and the visibilities follow Features messages. The constructor
 * subscribes to both message types and fills the queue list once before any message arrives.
 * TaskView creates its own instance as its DataContext.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic3.UserControls;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using Welnovel.Msd.Tuner.Properties;

namespace Welnovel.Msd.Tuner.Views
{
    internal class TaskViewModel : NotifyPropertyChanged,
        ISubscriber<Features>,
        ISubscriber<FlashIonSource>
    {
        private readonly ObservableCollection<KeyValuePair<string, string>> _queueNames = new ObservableCollection<KeyValuePair<string, string>>();
        public IEnumerable<KeyValuePair<string, string>> QueueNames { get { return _queueNames; } }

        private object _selectedExpander;
        public object SelectedExpander
        {
            get { return _selectedExpander; }
            set { SetProperty(ref _selectedExpander, value); }
        }

        /// <summary>
        /// The list is rebuilt inside Wpf.Invoke, and whether CI is present is passed on to select
        /// the names.
        /// </summary>
        void ISubscriber<FlashIonSource>.HandleMessage(FlashIonSource ionSource, object topic)
        {
            Wpf.Invoke(() =>
            {
                _queueNames.Clear();
                foreach (var pair in QueueStorage.GetNames(ionSource, Globals.PropertyItems.IsCiPresent)) _queueNames.Add(pair);
            });
        }


        public ICommand Navigate
        {
            get
            {
                return new Command(obj =>
                    {
                        // The command parameter is the navigation target, and it must be non-null
                        // because ToString is called on it.
                        Globals.Navigate(obj.ToString());
                    }
                );
            }

        }
        public ICommand NavigateQueuePage
        {
            get
            {
                return new Command(obj =>
                {
                    // The command parameter goes to the queue page as its navigation argument.
                    Globals.Navigate("Pages/QueuePage.xaml", obj);
                }
                );
            }

        }

        private Visibility _isExpert = Visibility.Collapsed;
        public Visibility IsExpert
        {
            get { return _isExpert; }
            private set { SetProperty(ref _isExpert, value); }
        }

        private Visibility _isDebug = Visibility.Collapsed;
        public Visibility IsDebug
        {
            get { return _isDebug; }
            private set { SetProperty(ref _isDebug, value); }
        }

        /// <summary>
        /// Each flag is checked on its own, so Expert and Debug can be visible together.
        /// </summary>
        void ISubscriber<Features>.HandleMessage(Features features, object topic)
        {
            IsExpert = features.HasFlag(Features.Expert) ? Visibility.Visible : Visibility.Collapsed;
            IsDebug = features.HasFlag(Features.Debug) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// These reuse the tune and test Explore commands, so the buttons are enabled only while
        /// Globals.Msd is set.
        /// </summary>
        public ICommand TuneReportFolder { get { return TuneViews.ReportTuneViewModel.Explore; } }
        public ICommand TestReportFolder { get { return TestViews.ReportTestViewModel.Explore; } }

        public ICommand Help { get { return new Command(OnHelp); } }
        private static void OnHelp(object obj)
        {
            // Any failure to open the help is swallowed, so the command never raises an error.
            try
            {
                AboutDialog.RunBrowser("/Tuner");
            }
            catch { }
        }
        public ICommand About { get { return new Command(OnAbout); } }
        private static void OnAbout(object obj)
        {
            AboutDialog.Show(
                null,
                null,
                new AdvancedAboutInfo
                    {
                        Product = Resources.Msg_Title,
                    }
                );
        }

        public TaskViewModel()
        {
            MessageAggregator.Subscribe<Features>(this);
            // After subscribing, the queue list is filled once with the default ion source so it
            // isn't empty before the first message.
            MessageAggregator.Subscribe<FlashIonSource>(this);

            ((ISubscriber<FlashIonSource>)this).HandleMessage(default(FlashIonSource), null);
        }
    }

    // Interaction logic for TaskView.xaml
    public partial class TaskView : UserControl
    {
        public TaskView()
        {
            InitializeComponent();

            // Setting the DataContext here means the XAML bindings use this view model instance.
            DataContext = new TaskViewModel();
        }
    }
}
