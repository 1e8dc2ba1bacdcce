/*
 * Edits the AssignableParamsSet bound to Source as a list of VacuumTestParam rows that can be
 * added and removed, and keeps at least one row: loading adds a row to an empty set, and deletion
 * is refused when fewer than two remain.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Scheduler.Tasks.VacuumTest;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.VacuumTest
{
    public partial class ParamsSetControl : UserControl
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source",
                                        typeof(AssignableParamsSet), typeof(ParamsSetControl));

        public AssignableParamsSet Source
        {
            get { return (AssignableParamsSet)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ParamsSetControl()
        {
            InitializeComponent();
        }

        private void DeleteButtonClick(object sender, RoutedEventArgs e)
        {
            if (Source.Count < 2) return;
            // The clicked button's DataContext is that row's VacuumTestParam, so this removes the
            // row the button belongs to.
            Source.Remove(((FrameworkElement)sender).DataContext as VacuumTestParam);
        }

        private void AddButtonClick(object sender, RoutedEventArgs e)
        {
            Source.Add(new VacuumTestParam());
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (Source == null) return;

            if (Source.Count < 1)
                Source.Add(new VacuumTestParam());
        }
    }
}
