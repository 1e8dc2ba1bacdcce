/*
 * Turns three toggle buttons into a single-choice selector for the ViewType dependency property,
 * which binds two-way by default. The constructor maps each MSDViewType to its button and tags the
 * button with that type. On Loaded and on every ViewType change, SetupButtons checks only the
 * matching button, with its Checked and Unchecked handlers detached so those writes don't feed
 * back. Checking a button writes its tag into ViewType, and unchecking the active one re-checks
 * it. A weak listener on the Config's DirectInputPresent falls back from DirectInput to Config
 * when that input is not present.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.UI.Classes;
using Primitives = System.Windows.Controls.Primitives;

namespace Welnovel.A4MSD.UI.UserControls
{
    public partial class MSDSettingsLeftPanel : IWeakEventListener
    {
        /// <summary>
        /// Maps each view type to its button. It is filled once in the constructor, and
        /// SetupButtons walks it to sync every button.
        /// </summary>
        private readonly Dictionary<MSDViewType, Primitives.ToggleButton> _dic = new Dictionary<MSDViewType, Primitives.ToggleButton>();
        public MSDSettingsLeftPanel()
        {
            this.InitializeComponent();
            AddToDic(MSDViewType.Config, config);
            AddToDic(MSDViewType.Mode, mode);
            AddToDic(MSDViewType.DirectInput, directInput);

            // If ViewType stays at its default, ViewTypeChanged never runs, so Loaded is what
            // checks the initial button.
            this.Loaded += MsdSettingsLeftPanelLoaded;
        }

        private void MsdSettingsLeftPanelLoaded(object sender, RoutedEventArgs e)
        {
            SetupButtons();
        }

        private void SetupButtons()
        {
            foreach (var kvp in _dic)
            {
                var item = kvp.Value;
                // Handlers come off before IsChecked is written. Unchecking a button here then
                // never reaches button_Unchecked, which would re-check it, and checking one does
                // not rewrite ViewType.
                Subscribe(item, false);
                if ( kvp.Key == ViewType )
                {
                    item.Focus();
                    item.IsChecked = true;
                    // The selected button gets TabIndex 0 and the others 1000, so Tab reaches the
                    // selection first.
                    item.TabIndex = 0;
                }else{

                    item.IsChecked = false;
                    item.TabIndex = 1000;
                }
                Subscribe(item, true);
            }
        }
        private void AddToDic(MSDViewType type, Primitives.ToggleButton button)
        {
            // Uses indexer assignment, so registering the same type twice keeps only the last
            // button.
            _dic[type] = button;
            button.Tag = type;
            Subscribe(button, true);
            // Removes any binding on IsChecked, so the check state is driven only by this class.
            BindingOperations.ClearBinding(button, Primitives.ToggleButton.IsCheckedProperty);
        }
        /// <summary>
        /// Always detaches first, so repeated calls with true never attach the handlers twice;
        /// false leaves the button with none.
        /// </summary>
        private void Subscribe( Primitives.ToggleButton button, bool flg)
        {

            button.Checked -= button_Checked;
            button.Unchecked -= button_Unchecked;
            if(flg)
            {
                button.Checked += button_Checked;
                button.Unchecked += button_Unchecked;
            }
        }

        private void button_Checked(object sender, RoutedEventArgs e)
        {
                // Writing a new value raises ViewTypeChanged, which unchecks the other buttons;
                // writing the current value raises nothing.
                ViewType = (MSDViewType)((Primitives.ToggleButton)sender).Tag;
            e.Handled = true;
        }
        /// <summary>
        /// Re-checks the button while it still matches ViewType. Example: clicking the active Mode
        /// button unchecks it, but its Tag equals ViewType, so IsChecked goes back to true. The
        /// resulting Checked event sets ViewType to Mode again, which is a no-op.
        /// </summary>
        private void button_Unchecked(object sender, RoutedEventArgs e)
        {
            ((Primitives.ToggleButton)sender).IsChecked = ViewType.Equals(((Primitives.ToggleButton)sender).Tag);
            e.Handled = true;
        }
        
        #region ViewType
        /// <summary>
        /// Defaults to Config; every change calls ViewTypeChanged, which resyncs the buttons.
        /// </summary>
        public static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register(
              "ViewType", typeof(MSDViewType), typeof(MSDSettingsLeftPanel), new FrameworkPropertyMetadata(MSDViewType.Config, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ViewTypeChanged));
        private static void ViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MSDSettingsLeftPanel) d).SetupButtons();
        }
        public MSDViewType ViewType
        {
            get { return (MSDViewType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }
        #endregion
        #region Config
        public static readonly DependencyProperty ConfigProperty =
            DependencyProperty.Register(
              "Config", typeof(MSConfig), typeof(MSDSettingsLeftPanel),
              new UIPropertyMetadata(null,ConfigChanged));
        private static void ConfigChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MSDSettingsLeftPanel)d).SubscribeToConfig(e.OldValue as MSConfig, e.NewValue as MSConfig);
        }

        /// <summary>
        /// Moves the weak DirectInputPresent listener from the old config to the new one. It then
        /// checks at once, because the new config may already lack DirectInput.
        /// </summary>
        private void SubscribeToConfig(MSConfig oldValue, MSConfig newValue)
        {
            if(oldValue != null)
                PropertyChangedEventManager.RemoveListener( oldValue, this, "DirectInputPresent" );
            if (newValue != null)
                PropertyChangedEventManager.AddListener( newValue, this, "DirectInputPresent" );
            CheckViewType();
        }

        public MSConfig Config
        {
            get { return (MSConfig)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }
        #endregion

        /// <summary>
        /// Focusing a button checks it, which through button_Checked selects its view.
        /// </summary>
        void OnButtonGotFocus( object sender, RoutedEventArgs e)
        {
            ((Primitives.ToggleButton)sender).IsChecked = true;
        }
        // Remove direct Input from choise if config is direct input not present
        private void CheckViewType()
        {
          // With no Config the current view is kept; assigning ViewType here resyncs the buttons
          // through ViewTypeChanged.
          if (ViewType == MSDViewType.DirectInput && Config != null && !Config.DirectInputPresent)
                ViewType = MSDViewType.Config;
        }

        #region Implementation of IWeakEventListener

    
        /// <summary>
        /// Runs on DirectInputPresent changes of the current Config; returning true reports the
        /// event as handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            CheckViewType();
            return true;
        }

        #endregion


    }
}
