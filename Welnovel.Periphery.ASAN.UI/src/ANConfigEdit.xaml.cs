/*
 * A WPF user control that serves as one tab of the peripheral editor. It exposes the edited
 * ANConfig and its tab caption as dependency properties so that callers can bind them. Its
 * ITabControl members report the control's own visibility, a visibility type of Always and no
 * commands.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Periphery.ASAN.UI
{
  /// <summary>
  /// Логика взаимодействия для ANConfigEdit.xaml
  /// </summary>
  public partial class ANConfigEdit : UserControl, ITabControl
  {
    /// <summary>
    /// Defaults to null until a binding supplies it; PluginUI binds it through
    /// ASControls.ConfigBinding.
    /// </summary>
    public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register("Config",
      typeof(ANConfig), typeof(ANConfigEdit), new PropertyMetadata(null));

    public static readonly DependencyProperty TabNameProperty = DependencyProperty.Register("TabName",
      typeof(string), typeof(ANConfigEdit), new PropertyMetadata(null));
    
    public ANConfigEdit()
    {
      InitializeComponent();
    }

    public ANConfig Config
    {
      set { SetValue(ConfigProperty, value); }
      get { return (ANConfig)GetValue(ConfigProperty); }
    }

    public string TabName
    {
      set { SetValue(TabNameProperty, value); }
      get { return (string)GetValue(TabNameProperty); }
    }

    Visibility ITabControl.Visibility
    {
      get { return Visibility; }
    }

    public VisibilityType VisibilityType { get { return VisibilityType.Always; } }

    /// <summary>
    /// A new empty array is returned on each call, so this tab never adds commands.
    /// </summary>
    public IEnumerable<IPluginCommand> Commands { get { return new IPluginCommand[0]; } }

    public bool IsChecked { get; set; }
  }
}
