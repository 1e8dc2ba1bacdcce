/*
 * User control behind the settings page that gives its XAML the model and a list of selectable
 * start channel numbers, raising PropertyChanged for each so bindings refresh. The channel list is
 * rebuilt in the constructor and in ChromConfigChanged. After each rebuild and each SetModel, the
 * model's ChannelStart is pulled back into the list if it falls outside it. As an IControl it
 * supplies its own title and the normal title brush, offers no commands and ignores Inform events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.AS2M.Properties;

namespace Welnovel.Panel.Periphery.AS2M.UserControls
{
  /// <summary>
  /// Логика взаимодействия для Settings.xaml
  /// </summary>
  public partial class Settings : UserControl, IControl, INotifyPropertyChanged
  {
    #region Основное

    public Settings()
    {
      InitializeComponent();
      // This runs before any model is set, so its CheckModelChannelStart call returns early and
      // the real check happens in SetModel.
      FillChannelStartList();
    }

    public AS2Model Model
    {
      get { return _model; }
      set { _model = value; OnPropertyChanged("Model"); }
    }

    #endregion

    #region Виртуал

    public IEnumerable<IPluginCommand> Commands
    {
      get { return null; }
    }

    public System.Windows.FrameworkElement Control
    {
      get { return this; }
    }

    public string Title
    {
      get { return Welnovel.Panel.Periphery.AS2M.Properties.Resources.Settings_Title_Настройки; }
    }

    public Brush TitleForeground
    {
      get { return ASStatic.NormalForeground; }
    }

    public bool IsActive { get; set; }

    public void Inform(ControlEvent ev)
    {
    }

    public void SetModel<T>(ASBaseModel<T> model) where T : ASStage
    {
      // A model of another type gives null here, and the channel check then does nothing.
      Model = model as AS2Model;
      CheckModelChannelStart();
    }

    #endregion

    #region Настройки

    public Boolean IsExecuted
    {
      get { return _isExecuted; }
      set { _isExecuted = value; OnPropertyChanged("IsExecuted"); }
    }
    private AS2Model _model;
    private Boolean _isExecuted;

    #endregion

    #region Номер канала при старте

    public IEnumerable<Int32> ChannelStartList { get; private set; }

    private void FillChannelStartList()
    {
      var list = new List<Int32>(ASStatic.ChannelStartCount);
      // The bound is inclusive, so the list holds 0 through ChannelStartCount, which is
      // ChannelStartCount + 1 values; a count of 4 gives 0,1,2,3,4.
      for(var i = 0; i <= ASStatic.ChannelStartCount; i++)
        list.Add(i);
      ChannelStartList = list;
      OnPropertyChanged("ChannelStartList");
      CheckModelChannelStart();
    }

    /// <summary>
    /// Keeps model.ChannelStart inside ChannelStartList. A value already in the list is left alone;
    /// otherwise 1 is preferred, and the last entry is the fallback. With the list 0..4 and
    /// ChannelStart 7, it becomes 1; with the list {0}, it becomes 0.
    /// </summary>
    private void CheckModelChannelStart()
    {
      var model = Model;
      var list = ChannelStartList;
      if(model == null || list == null) return;
      if(!list.Any()) return;

      if(list.Contains(model.ChannelStart)) return;

      if(list.Contains(1))
      {
        model.ChannelStart = 1;
        return;
      }

      model.ChannelStart = list.Last();
    }

    #endregion

    public void ChromConfigChanged()
    {
      FillChannelStartList();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      // Copying the handler to a local keeps a concurrent unsubscribe from nulling it between the
      // check and the call.
      var handler = PropertyChanged;
      if(handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
