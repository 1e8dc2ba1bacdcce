/*
 * Shows, on mouse-up over its button, a drop-down menu of the view's recent files so the user can
 * switch between them. Data comes from the DataContext, which must be an IAnalytic31View. The view
 * supplies the file list, and its project provider supplies the display name and navigation text.
 * Picking an item hands that file to the view's OpenOrMove.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.LeftControlControls
{
    /// <summary>
    /// Логика взаимодействия для ChromInfo.xaml
    /// </summary>
    public partial class ChromInfo : UserControl
    {
        public ChromInfo()
        {
            InitializeComponent();
        }

        private void ButtonPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var view = DataContext as IAnalytic31View;
            // Nothing happens when the DataContext is not a view or the recent list is empty, so
            // no empty menu ever opens.
            if (view == null) return;
            var files = view.RecentFiles.Files;
            if (!files.Any()) return;
            var projectProvider = view.DataStore.ProjectProvider;
            var ctxMenu = UserControlClasses.CreateContextMenu();
            ctxMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            
            foreach (var fl in files)
            {
                var tb = UserControlClasses
                    .CreateTextBlock(projectProvider.GetProjectName(fl), ControlType.MenuItem);
                tb.FontWeight = FontWeights.Bold;
                var header = new MenuItem
                {
                    Header = tb,
                    IsChecked = fl == view.ChromatogramName
                };
                header.InputGestureText = projectProvider.ConvertToNavigationString(fl);
                // Each handler captures its own fl, since a foreach variable is fresh per
                // iteration in C# 5 and later.
                header.Click += (o, args) => view.OpenOrMove(fl);
                ctxMenu.Items.Add(header);
            }
            ctxMenu.PlacementTarget = btn;
            ctxMenu.IsOpen = true;
        }
    }
}
