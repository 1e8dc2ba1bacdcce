/*
 * Combines a file-system tree with a chromatograms panel and mirrors the tree's selected project
 * into SelectedItemPath, holding the project's path or null. When the tree loads, a background
 * loop pushes SelectedItemPath back into the tree until a project is selected. This lets a path
 * assigned before the tree was ready, as ConverterDialog does for an initial chromatogram, take
 * effect later. The popup handlers move BorderPopup between the main grid and the popup grid, and
 * choosing a project closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Welnovel.Converter.CommonTypes.Helpers;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Interaction logic for ConverterPanel.xaml
    /// </summary>
    public partial class ConverterPanel
    {

        /// <summary>
        /// Plain int dependency property, default 0, with no change callback; this class never
        /// reads it.
        /// </summary>
        public int ScreenIndex
        {
            get { return (int)GetValue(ScreenIndexProperty); }
            set { SetValue(ScreenIndexProperty, value); }
        }

        public static readonly DependencyProperty ScreenIndexProperty =
            DependencyProperty.Register(
                                            "ScreenIndex",
                                            typeof(int),
                                            typeof(ConverterPanel),
                                            new PropertyMetadata(0));


        /// <summary>
        /// Empty callback: a new SelectedItemPath is only stored, and it reaches the tree only
        /// through the TreeLoaded loop.
        /// </summary>
        private static void SelectedItemPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        }

        public string SelectedItemPath
        {
            get { return (string)GetValue(SelectedItemPathProperty); }
            set { SetValue(SelectedItemPathProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemPathProperty =
            DependencyProperty.Register(
                                            "SelectedItemPath",
                                            typeof(string), 
                                            typeof(ConverterPanel),
                                            new FrameworkPropertyMetadata(
                                                null,
                                                SelectedItemPathChanged));

        /// <summary>
        /// True until the tree first reports a selected project after TreeLoaded; once it is false
        /// the loop stops and later SelectedItemPath values are no longer pushed into the tree.
        /// </summary>
        private bool _isFirst = true;

        public ConverterPanel()
        {
            InitializeComponent();

            // Every change of the tree's SelectedProject overwrites SelectedItemPath; clearing the
            // selection sets it to null.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TreeFileSystem.SelectedProjectProperty, typeof(TreeFileSystem))
                .AddValueChanged(TreeFileSystem, (sender, args) => SelectedItemPath = ((TreeFileSystem)sender).SelectedProject == null ? 
                    null : ((TreeFileSystem)sender).SelectedProject.Path);
        }

        private void TreeLoaded(object sender, RoutedEventArgs e) {
            // Runs on a pool thread so the sleeps between attempts do not block the UI.
            System.Threading.ThreadPool.QueueUserWorkItem(state => {
                                                                  int i = 0;
                                                                  // At most 20 attempts about 100 ms apart (roughly 2
                                                                  // seconds), ending sooner once _isFirst turns false.
                                                                  while (_isFirst && i++ < 20) {
                                                                      // BeginInvoke does not wait, so attempts can queue
                                                                      // up; the inner _isFirst check makes any queued
                                                                      // after a success do nothing.
                                                                      GuiDispatcher.BeginInvoke(new Action(
                                                                                                    () => {
                                                                                                        if (_isFirst) {
                                                                                                            TreeFileSystem.SetProjectSelected(SelectedItemPath); 

                                                                                                            // Success means any project is selected, whether or
                                                                                                            // not it matches SelectedItemPath.
                                                                                                            if (TreeFileSystem.SelectedProject != null) {
                                                                                                                _isFirst = false;
                                                                                                            }
                                                                                                        }}),
                                                                                               System.Windows.Threading.DispatcherPriority.Normal);

                                                                      System.Threading.Thread.Sleep(100);
                                                                  }
                                                              });                                                              
        }

        private void PanelLoaded(object sender, RoutedEventArgs e) {
        }

        public ChromatogramsPanel ChromatogramsPanel {
            // Exposes the named PnlChromatograms so ConverterDialog can run its Copy and Paste
            // commands.
            get { return PnlChromatograms; }
        }

        private void ProjectChanged(object sender, TreeFileSystemEventArgs e) {
            // Closes the tree popup once a project has been chosen.
            TreePopup.IsOpen = false;
        }

        private void PopupOpened(object sender, EventArgs e) {
            // Removal has to come first because a WPF element can have only one logical parent,
            // and Add would throw while BorderPopup is still in GrdMain.
            GrdMain.Children.Remove(BorderPopup);
            GrdPopup.Children.Add(BorderPopup);
        }

        private void PopupClosed(object sender, EventArgs e) {
            GrdPopup.Children.Remove(BorderPopup);
            // Restores BorderPopup to GrdMain, appended at the end of its Children.
            GrdMain.Children.Add(BorderPopup);
        }
    }
}
