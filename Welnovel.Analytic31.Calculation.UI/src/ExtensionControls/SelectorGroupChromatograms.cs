/*
 * Builds a grid that stacks, for every chromatogram group in a SelectionInfo data context, a
 * header row above a chromatogram selector row. The header holds the group name and two command
 * buttons. The grid is rebuilt whenever DataContext changes. Selector instances are cached by
 * position and reused across rebuilds. Each header's buttons carry their selector as
 * CommandParameter, so the two shared commands act on the right one, copying the View's open
 * project or current chromatogram into it. After a rebuild, OnUpdated receives the first selector.
 */
#region Import Namespaces

using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Binding = System.Windows.Data.Binding;

#endregion

namespace Welnovel.Analytic31.Calculation.UI.ExtensionControls
{
    public class SelectorGroupChromatograms : Grid
    {
        #region Fields

        /// <summary>
        /// Index of the last row definition added; -1 when the grid has no rows, so AddRow's
        /// increment leaves it pointing at the new row.
        /// </summary>
        private int _row;
        /// <summary>
        /// Number of selectors placed by the last non-null Update; ClearBinding uses it to know how
        /// many cached selectors to unbind once the context becomes null.
        /// </summary>
        private int _selectorNum;

        #endregion

        /// <summary>
        /// Selectors keyed by position, created on first use and never removed, so a rebuild reuses
        /// the same instances for the same group positions.
        /// </summary>
        private readonly Dictionary<int, ISelectorChromatogram> _dic = new Dictionary<int, ISelectorChromatogram>();

        /// <summary>
        /// Конструктор
        /// </summary>
        public SelectorGroupChromatograms()
        {
            DataContextChanged += SelectorChromatogramDataContextChanged;
            // Both commands must exist before any header is built, because CreateHeaderGroup hands
            // them to its buttons; one pair of commands serves every group, told apart by each
            // button's CommandParameter.
            SelectCurrentProject = Analytic31Command.CreateCommand(SelectCurrentProjectExecuted,
                                                                   SelectCurrentProjectCanExecute,
                                                                   Welnovel.Analytic31.Calculation.UI.Properties.Resources.
                                                                       SelectorGroupChromatograms_SelectorGroupChromatograms_Выбрать_проект__открытый_сейчас_в_аналитике).SetText(
                                                                                                           Welnovel.Analytic31.Calculation.UI.Properties.Resources.SelectorGroupChromatograms_SelectorGroupChromatograms_Текущий_проект);
            SelectCurrentChromatogram = Analytic31Command.CreateCommand(SelectCurrentChromatogramExecuted,
                                                                        SelectCurrentChromatogramCanExecute,
                                                                        Welnovel.Analytic31.Calculation.UI.Properties.Resources.
                                                                            SelectorGroupChromatograms_SelectorGroupChromatograms_Выделить_текущую_хроматограмму).SetText(
                                                                                                                     Welnovel.Analytic31.Calculation.UI.Properties.Resources.SelectorGroupChromatograms_SelectorGroupChromatograms_Текущая_хроматограмма);
        }

        #region Properties

        /// <see cref="IAnalytic31Command"/>
        public IAnalytic31Command SelectCurrentProject { get; private set; }

        /// <summary>
        /// Enabled only with a View that has an open project and a selector parameter whose
        /// ProjectId differs from that project, so the button is offered only when pressing it
        /// would change something.
        /// </summary>
        private bool SelectCurrentProjectCanExecute(object obj)
        {
            var view = View;
            if (view == null || string.IsNullOrEmpty(view.OpenedProjectId) || obj == null)
                return false;
            return ((ISelectorChromatogram)obj).ProjectId != view.OpenedProjectId;
        }

        /// <summary>
        /// Points the selector passed as parameter at the project open in the View; nothing happens
        /// when no project is open.
        /// </summary>
        private void SelectCurrentProjectExecuted(object obj)
        {
            var selection = (ISelectorChromatogram) obj;

            if (string.IsNullOrEmpty(View.OpenedProjectId))
                return;
            selection.ProjectId = View.OpenedProjectId;
        }

        /// <see cref="IAnalytic31Command"/>
        public IAnalytic31Command SelectCurrentChromatogram { get; private set; }
      
        /// <summary>
        /// True when the selector has no selection or a count other than one; with exactly one id,
        /// true only if it differs from the View's chromatogram. For example, selected ["A"] with
        /// current "A" gives false, while ["A","B"] gives true.
        /// </summary>
        private bool SelectCurrentChromatogramCanExecute(object obj)
        {
            var view = View;
            if (view == null || string.IsNullOrEmpty(view.ChromatogramName) || obj == null)
                return false;
            var ids = ((ISelectorChromatogram)obj).SelectedChromatogramsId;
            if (ids == null || ids.Count() != 1)
                return true;
            return ids.First() != view.ChromatogramName;
        }

        /// <summary>
        /// Replaces the whole selection with just the View's current chromatogram name, which makes
        /// the can-execute check above return false until either side changes.
        /// </summary>
        private void SelectCurrentChromatogramExecuted(object obj)
        {
            var view = View;
            if (view == null)
                return;

            ((ISelectorChromatogram)obj).SelectedChromatogramsId = new[] { view.ChromatogramName };

        }

        /// <summary>
        /// Host view read by both commands; while it is null, both can-execute checks return false.
        /// </summary>
        public IAnalytic31View View { get; set; }

        #endregion

        #region Methods

        #region Event Handlers

        private void SelectorChromatogramDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A context that is not a SelectionInfo is treated as null.
            Update(DataContext as SelectionInfo);            
        }

        #endregion

        /// <summary>
        /// Rows come in pairs per group: with _row reset to -1, group 0 takes header row 0 and
        /// selector row 1, group 1 takes rows 2 and 3, and so on.
        /// </summary>
        protected void Update(SelectionInfo info)
        {
            Children.Clear();
            RowDefinitions.Clear();
            _row = -1;
            if (info == null)
            {
                // With no info the selectors from the previous build are unbound; _selectorNum
                // keeps its old value so the same count is used.
                ClearBinding();
                return;
            }
            var baseSetting = info as BaseSettings;
            // Only BaseSettings carry a calculation id; for other SelectionInfo types the data
            // grids are not set up.
            string idCalculation = baseSetting == null ? null : baseSetting.IdCalculation;

            _selectorNum = 0;

            List<GroupChromatogramInfo> list = info.GroupsInfo;
            ISelectorChromatogram res = null;
            foreach (var groupChromatogramInfo in list)
            {
                HeaderGroupButtons buttons = CreateHeaderGroup(groupChromatogramInfo);
                // _selectorNum is passed before being incremented, so the first group gets
                // position 0 while _selectorNum becomes 1.
                ISelectorChromatogram selectorChromatogram = CreateSelectorChromatogram(groupChromatogramInfo, _selectorNum++);
                if (res == null)
                    res = selectorChromatogram;
                // Uses the already incremented count, so with id "X" the first group's grid is set
                // up under "X1" and the second under "X2".
                if (!string.IsNullOrEmpty(idCalculation))
                    UserControlClasses.SetupChromatgramSelector(selectorChromatogram.GetDataGrid() as DataGrid, idCalculation + _selectorNum , "DataGrid " + idCalculation + _selectorNum);
                
                buttons.CurrentChromatogram.CommandParameter = selectorChromatogram;
                buttons.CurrentProject.CommandParameter = selectorChromatogram;
            }
            // Copied to a local before the null check; it receives the first group's selector, or
            // null when there are no groups.
            Action<ISelectorChromatogram> onUpdated = OnUpdated;
            if (onUpdated != null)
                onUpdated(res);
        }

        protected void ClearBinding()
        {
            for (int i = 0; i < _selectorNum; i++)
            {
                ISelectorChromatogram selector = GetSelectorChromatogramById(i);
                selector.ClearAllBinding();
            }
        }

        public event Action<ISelectorChromatogram> OnUpdated;
        #endregion

        #region Private Methods

        /// <summary>
        /// Appends a row of the given unit type with factor 1 and advances _row, so callers place
        /// elements at _row right after calling.
        /// </summary>
        private RowDefinition AddRow(GridUnitType type = GridUnitType.Auto)
        {
            var row = new RowDefinition { Height = new GridLength(1, type) };
            RowDefinitions.Add(row);
            _row++;
            return row;
        }

        /// <summary>
        /// Returns the cached selector for a position, building one through
        /// BuilderSelectorChromatogram on first request.
        /// </summary>
        private ISelectorChromatogram GetSelectorChromatogramById(int num)
        {

            ISelectorChromatogram res;
            if (!_dic.TryGetValue(num, out res))
            {
                res = BuilderSelectorChromatogram.CreateSelectorChromatogram();
                _dic[num] = res;
            }
            return res;
        }

        private ISelectorChromatogram CreateSelectorChromatogram(GroupChromatogramInfo groupInfo, int num)
        {
            ISelectorChromatogram selectorChromatogram = GetSelectorChromatogramById(num);
            // The selector must be a UIElement to be placed in the grid; otherwise null is
            // returned and no row is added.
            if (selectorChromatogram == null || !(selectorChromatogram is UIElement))
                return null;
            // Binds the selector to the group info using the member paths "Chromatograms" and
            // "Project".
            selectorChromatogram.BindChromatograms(groupInfo, "Chromatograms", "Project");
            selectorChromatogram.SingleSelectionMode = groupInfo.IsSingleSelectionMode;
            var uiElement = (UIElement)selectorChromatogram;
            // Star rows with factor 1 share the remaining height equally among the groups'
            // selectors.
            AddRow(GridUnitType.Star);
            uiElement.SetValue(RowProperty, _row);
            Children.Add(uiElement);
            return selectorChromatogram;
        }

        /// <summary>
        /// Adds a group's header row: a bordered three-column grid with the name stretching in the
        /// first column and the two buttons in auto-sized columns after it.
        /// </summary>
        private HeaderGroupButtons CreateHeaderGroup(GroupChromatogramInfo info)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto});

            AddRow().SetHeight(30);
            var border = new Border
                             {
                                 Background = Brushes.LightGreen,
                                 BorderThickness = new Thickness(0, 0, 0, 5),
                                 BorderBrush = Brushes.Transparent
                             };

            //-- имя группы хроматограмм
            var textBlock = new TextBlock
                                {
                                    Text = info.Name,
                                    FontWeight = FontWeights.Bold,
                                    VerticalAlignment = VerticalAlignment.Center
                                };
            grid.Children.Add(textBlock);

            //-- кнопки
            var style = GuiUtils.TryFindResource("Analytic31SimpleOverlayButtonStyle") as Style;
            // Every group's buttons use the same shared command objects; their parameters are set
            // later in Update.
            Button currentProject = CreateButton(SelectCurrentProject, style);
            Grid.SetColumn(currentProject, 1);
            grid.Children.Add(currentProject);

            var currentChromatogram = CreateButton(SelectCurrentChromatogram, style);
            currentChromatogram.Margin = new Thickness(5, 0, 5, 0);
            Grid.SetColumn(currentChromatogram, 2);
            grid.Children.Add(currentChromatogram);

            border.Child = grid;
            // Placed in the header row just added by AddRow.
            border.SetValue(RowProperty, _row);
            border.SetValue(ColumnSpanProperty, 3);
            Children.Add(border);

            return new HeaderGroupButtons(currentProject, currentChromatogram);
        }

        /// <summary>
        /// Binds the button's Visibility to its own IsEnabled through the converter, so its
        /// visibility follows whether the command can execute for its parameter.
        /// </summary>
        private Button CreateButton(IAnalytic31Command command, Style style)
        {
            var button = new Button
                             {
                                 Style = style,
                                 Command = command,
                                 VerticalAlignment = VerticalAlignment.Center
                             };

            var binding = new Binding("IsEnabled")
                              {
                                  Source = button,
                                  Converter = Converters.BoolToVisibility
                              };
            BindingOperations.SetBinding(button, VisibilityProperty, binding);

            ButtonAttr.SetOverlayType(button, OverlayType.ImageClickReaction);
            return button;
        }

        #endregion
    }

    /// <summary>
    /// Returns the two header buttons of one group so Update can attach that group's selector as
    /// their CommandParameter.
    /// </summary>
    class HeaderGroupButtons
    {
        public HeaderGroupButtons(Button currentProject, Button currentChromatogram)
        {
            CurrentProject = currentProject;
            CurrentChromatogram = currentChromatogram;
        }

        public Button CurrentProject { get; private set; }
        public Button CurrentChromatogram { get; set; }
    }
}
