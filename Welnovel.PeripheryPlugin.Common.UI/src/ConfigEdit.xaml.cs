/*
 * Code-behind for the configuration tab, a UserControl that the tab host reads through
 * ITabControl. Config and TabName are dependency properties, so bindings such as those from
 * ApplyConfigBinding can fill them from PeripheralDevice.Config and the captioned plugin name.
 * HideSamplePreparation is a plain property instead and announces its changes through
 * INotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Periphery.ASCommon;
using Welnovel.Controls.Common;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    /// <summary>
    /// Вкладка редактирования конфигурации
    /// </summary>
    public partial class ConfigEdit : UserControl, ITabControl, INotifyPropertyChanged
    {
        #region Static fields
        /// <summary>
        /// Both default to null, so Config and TabName read null until a value or binding is
        /// applied.
        /// </summary>
        public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register("Config", typeof(BaseASConfig), typeof(ConfigEdit), new PropertyMetadata(null));
        public static readonly DependencyProperty TabNameProperty = DependencyProperty.Register("TabName", typeof(string), typeof(ConfigEdit), new PropertyMetadata(null));
        #endregion Static fields

        #region Fields
        /// <summary>
        /// Backing field for HideSamplePreparation; it is false until set.
        /// </summary>
        bool _hideSamplePreparation;
        #endregion Fields

        #region Constructors
        public ConfigEdit()
        {
            // Loads the XAML part of the control, so the markup's elements exist only after this
            // call.
            InitializeComponent();
        }
        #endregion Constructors

        #region ITabControl
        /// <summary>
        /// Конфигурация
        /// </summary>
        public BaseASConfig Config
        {
            get { return (BaseASConfig)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }

        public string TabName
        {
            get { return (string)GetValue(TabNameProperty); }
            set { SetValue(TabNameProperty, value); }
        }

        public VisibilityType VisibilityType
        {
            // Always reports OnlyInAdminMode (hidden unless in admin mode), whatever the config holds.
            get { return VisibilityType.OnlyInAdminMode; }
        } 
        #endregion ITabControl

        #region IPluginPanel
        /// <summary>
        /// Команды
        /// </summary>
        public IEnumerable<IPluginCommand> Commands
        {
            // The tab contributes no commands.
            get { return Enumerable.Empty<IPluginCommand>(); }
        } 
        #endregion IPluginPanel

        #region Свойства

        /// <summary>
        /// Отметка
        /// </summary>
        public bool IsChecked
        {
            // An auto-property with no change notification, unlike HideSamplePreparation, so
            // bindings to it do not see later changes.
            get;
            set;
        }

        /// <summary>
        /// Скрыть пробоподготовку
        /// </summary>
        public bool HideSamplePreparation
        {
            get
            {
                return _hideSamplePreparation;
            }

            set
            {
                _hideSamplePreparation = value;
                // The event is raised on every assignment, even when the value is unchanged.
                OnPropertyChanged("HideSamplePreparation");
            }
        }

        #endregion Свойства

        #region События
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Вызов события
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps the null check and the call on the same handler
            // list, even if a subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion События
    }
}
