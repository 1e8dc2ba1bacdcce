/*
 * A header control that ties a chromatogram selector to the analytics view through two commands.
 * One command points the selector at the project that is open in the view. The other makes the
 * view's current chromatogram the only selected one. View, ChromatogramSelector, Caption and Brush
 * are dependency properties, so they can be set through bindings. The commands are built once in
 * the constructor and read View and ChromatogramSelector each time they run, so later changes to
 * either are picked up without rebuilding the commands.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.ExtensionsControl
{
    /// <summary>
    /// Interaction logic for ExtensionChromatogramSelectorHeader.xaml
    /// </summary>
    public partial class ExtensionChromatogramSelectorHeader : UserControl
    {
        public ExtensionChromatogramSelectorHeader()
        {
            InitializeComponent();
            // Both command properties have private setters and are assigned only here, once per
            // instance.
            CreateCommands();
        }

        public IAnalytic31View View
        {
            get { return (IAnalytic31View) GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(IAnalytic31View), typeof(ExtensionChromatogramSelectorHeader),
                                        new PropertyMetadata(null));



        public ISelectorChromatogram ChromatogramSelector
        {
            get { return (ISelectorChromatogram) GetValue(ChromatogramSelectorProperty); }
            set { SetValue(ChromatogramSelectorProperty, value); }
        }

        public static readonly DependencyProperty ChromatogramSelectorProperty =
            DependencyProperty.Register("ChromatogramSelector", typeof(ISelectorChromatogram), typeof(ExtensionChromatogramSelectorHeader), new PropertyMetadata(null));



        public string Caption
        {
            get { return (string) GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// The default caption is read from the project resources when the static field is
        /// initialized, and every instance shares it until Caption is set.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(ExtensionChromatogramSelectorHeader), new PropertyMetadata(Properties.Resources.ExtensionChromatogramSelectorHeader_CaptionProperty_Выберите_хроматограммы));


        public Brush Brush
        {
            get { return (Brush) GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }

        /// <summary>
        /// The default is the frozen system LightBlue brush, which every instance shares until
        /// Brush is set.
        /// </summary>
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register("Brush", typeof(Brush), typeof(ExtensionChromatogramSelectorHeader), new PropertyMetadata(Brushes.LightBlue));

        #region


        private void CreateCommands()
        {
            SelectCurrentProject = Analytic31Command.CreateCommand(SelectCurrentProjectExecuted, SelectCurrentProjectCanExecute, Properties.Resources.ExtensionChromatogramSelectorHeader_CreateCommands_Выбрать_проект__открытый_сейчас_в_аналитике);
            SelectCurrentChromatogram = Analytic31Command.CreateCommand(SelectCurrentChromatogramExecuted, SelectCurrentChromatogramCanExecute,
                                                                      Properties.Resources.ExtensionChromatogramSelectorHeader_CreateCommands_Выделить_текущую_хроматограмму);
        }

        public IAnalytic31Command SelectCurrentChromatogram { private set; get; }

        /// <summary>
        /// The command is enabled when the view names a current chromatogram, a selector is
        /// attached, and the selection is not already that one chromatogram alone. With a selection
        /// of {A, B} and view chromatogram A, the result is true; with {A}, it is false.
        /// </summary>
        bool SelectCurrentChromatogramCanExecute(object param)
        {
            var view = View;
            if (view == null || string.IsNullOrEmpty(view.ChromatogramName))
                return false;

            var selector = ChromatogramSelector;
            if (selector == null)
                return false;

            var selected = selector.SelectedChromatogramsId;
            // A null selection or a count other than one always enables the command, so there is
            // no need to look at the selected ids.
            if (selected == null || selected.Count() != 1)
                return true;

            return selected.First() != view.ChromatogramName;
        }

        void SelectCurrentChromatogramExecuted(object param)
        {
            var view = View;
            if (view == null)
                return;

            var selector = ChromatogramSelector as ISelectorChromatogram;
            if (selector == null)
                return;

            // The whole selection is replaced with a one-element array, so chromatograms selected
            // earlier are dropped rather than kept.
            selector.SelectedChromatogramsId = new[]{view.ChromatogramName};
        }

        public IAnalytic31Command SelectCurrentProject { private set; get; }

        /// <summary>
        /// The command is enabled only when the view has an opened project id, a selector exists,
        /// and the selector points to a different project. After the command runs, the ids match
        /// and it disables itself.
        /// </summary>
        private bool SelectCurrentProjectCanExecute(object param)
        {
            var view = View;
            if (view == null || string.IsNullOrEmpty(view.OpenedProjectId))
                return false;

            var selector = ChromatogramSelector;
            if (selector == null)
                return false;

            // String inequality is ordinal and case-sensitive, so ids that differ only in letter
            // case count as different projects.
            return selector.ProjectId != view.OpenedProjectId;
        }

        private void SelectCurrentProjectExecuted(object param)
        {
            var selector = ChromatogramSelector;
            if (string.IsNullOrEmpty(View.OpenedProjectId) || selector == null) return;
            selector.ProjectId = View.OpenedProjectId;
        }

        #endregion
    }
}
