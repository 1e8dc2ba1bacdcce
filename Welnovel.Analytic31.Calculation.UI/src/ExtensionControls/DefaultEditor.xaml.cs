/*
 * Hosts a group selector, a selection history and a property editor. It forwards each chromatogram
 * selector reported by the group selector to the history control, so history entries can drive the
 * current selection. It re-raises the property editor's settings-built notification as
 * SettingsBuiled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Controls.Common.UserControls;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionControls
{
    /// <summary>
    /// Логика взаимодействия для DefaultEditor.xaml
    /// </summary>
    public partial class DefaultEditor
    {
        public DefaultEditor()
        {
            InitializeComponent();
            // The history control only receives a selector through this handler, so without it
            // history rows could not change the selection.
            selectorGroup.OnUpdated += selectorGroup_OnUpdated;
        }

        void selectorGroup_OnUpdated(ISelectorChromatogram obj)
        {
            historySelection.SelectorChromatogram = obj;
        }

        public event EventHandler SettingsBuiled;
        protected void OnSettingsBuilded()
        {
            var handler = SettingsBuiled;
            if (handler != null) handler(this, new EventArgs());
        }

        public IAnalytic31View View
        {
            get { return selectorGroup.View; }
            set { selectorGroup.View = value; }
        }

        public List<GroupElements> Groups
        {
            get { return propEditor.Groups; }
        }

        /// <summary>
        /// Collapses the sending editor when it has no groups, then notifies SettingsBuiled
        /// subscribers.
        /// </summary>
        private void OnPropEditorSettingsBuilded(object sender, EventArgs e)
        {
            ((PropertyEditor) sender).Visibility = propEditor.Groups.Count == 0
                                                       ? Visibility.Collapsed
                                                       : Visibility.Visible;
            OnSettingsBuilded();
        }
    }
}
