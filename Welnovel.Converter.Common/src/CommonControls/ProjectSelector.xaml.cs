/*
 * A user control for picking a project from a file-system tree shown in a popup, which exposes the
 * choice through a two-way SelectedProjectPath and a ProjectSelected event. Opening the popup
 * syncs the tree to the current path and moves BorderPopup into the popup grid. Closing the popup
 * moves it back into the main grid. A tree change is committed only while the popup is open, the
 * path is non-empty and the entry has a presenter. Presenter filters registered on this control
 * are passed straight through to the tree.
 */
namespace Welnovel.Converter.Common.CommonControls {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Welnovel.Converter.CommonTypes.Visual;
    using Welnovel.Converter.CommonTypes;

    using System;
    using System.Windows;

    /// <summary>
    /// ProjectSelect.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectSelector : UserControl {
        private bool _isFirst;

        public static readonly DependencyProperty SelectedProjectPathProperty =
            DependencyProperty.Register("SelectedProjectPath", typeof(string), typeof(ProjectSelector),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedProjectChanged));

        static void SelectedProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if(Object.Equals(e.NewValue, e.OldValue)) {
                return; // 以前と同じ値が入れられれば何もしない
            }
        }

        /// <summary>
        /// 選択されているプロジェクトのファイルパス
        /// </summary>
        public string SelectedProjectPath {
            get {
                return (string) GetValue(SelectedProjectPathProperty);
            }
            set {
                SetValue(SelectedProjectPathProperty, value);
            }
        }


        public ProjectSelector() {
            InitializeComponent();
        }

        /// <summary>
        /// ツリー上でプロジェクトが選択されたときに発行される
        /// </summary>
        public event Action<ProjectBase> ProjectSelected;

        /// <summary>
        /// Selects the bound path in the tree. _isFirst is cleared only after a non-empty path has
        /// been applied, so a load with no path changes nothing.
        /// </summary>
        private void TreeLoaded(object sender, RoutedEventArgs e) {
            if(_isFirst){
                if(!String.IsNullOrEmpty(SelectedProjectPath)) {
                    TreeFileSystem.SetProjectSelected(SelectedProjectPath);
                    _isFirst = false;
                }
            }
        }

        /// <summary>
        /// プロジェクトが変更された
        /// </summary>
        private void ProjectChanged(object sender, TreeFileSystemEventArgs e) {
            if(TreePopup.IsOpen == false) {
                // ポップアップしていなければ何もしない
                return;
            }

            if(String.IsNullOrEmpty(e.Path)) {
                // パスが指定されていない場合は何もしない
                return;
            }

            var presenter = e.Presenter;
            if(presenter == null) {
                // ファイルでない場合は何もしない
                return;
            }

            // ポップアップを閉じる
            TreePopup.IsOpen = false;

            // The comparison ignores case, so a path that differs only in letter case counts as
            // already selected: the property is not updated and no event is raised.
            if(String.Equals(SelectedProjectPath, e.Path, StringComparison.InvariantCultureIgnoreCase)) {
                // 選択済みのプロジェクト・フォルダがクリックされた
                return;
            }

            // The property is set before the event is raised, so ProjectSelected handlers already
            // see the new path.
            SelectedProjectPath = e.Path;

            // Any presenter that reaches this point must be a ProjectPresenter, otherwise the cast
            // throws.
            RaiseProjectSelected(((ProjectPresenter) presenter).Project);
        }

        private void PopupOpened(object sender, EventArgs e) {
            try {
                // The handler is detached while the tree is synced, so this programmatic selection
                // is not handled as a user pick. Removing it first also keeps it from being
                // subscribed twice across repeated openings, and finally reattaches it even if
                // SetProjectSelected throws.
                TreeFileSystem.ProjectChanged -= ProjectChanged;

                TreeFileSystem.SetProjectSelected(SelectedProjectPath);
            } finally {
                TreeFileSystem.ProjectChanged += ProjectChanged;
            }

            // ポップアップに表示しているので、位置を切り替える
            var oldParent = BorderPopup.Parent as Panel;
            // A WPF element can have only one parent, so BorderPopup must leave its current panel
            // before it is added to another.
            if(oldParent != null) {
                oldParent.Children.Remove(BorderPopup);
            }

            GrdPopup.Children.Add(BorderPopup);
        }

        private void PopupClosed(object sender, EventArgs e) {
            // ポップアップ中に表示していたので、元の場所に戻す
            var oldParent = BorderPopup.Parent as Panel;
            if(oldParent != null) {
                oldParent.Children.Remove(BorderPopup);
            }
            // BorderPopup has just been detached above, so adding it back to GrdMain cannot hit a
            // second-parent error.
            GrdMain.Children.Add(BorderPopup);
        }

        protected virtual void RaiseProjectSelected(ProjectBase project) {
            // The delegate is copied to a local so that a handler removed between the null check
            // and the call cannot cause a null invocation.
            var ps = ProjectSelected;
            if(ps != null)
                ps(project);
        }

        /// <summary>
        /// Filters are stored on TreeFileSystem rather than on this control, so adding and removing
        /// go straight to its event.
        /// </summary>
        public event Predicate<Presenter> PresenterFilter {
            add {
                TreeFileSystem.PresenterFilter += value;
            }
            remove {
                TreeFileSystem.PresenterFilter -= value;
            }
        }
    }
}
