/*
 * Code-behind for a XAML control that edits program rows. After the XAML loads, it creates three
 * multi-bindings that combine Assigned values from the data context. Each passes them, with this
 * control as converter parameter, through BlowingConverter, PrelaunchConverter or
 * AnalysisTimeConverter into the Blowing, Prelaunch and AnalysisTime properties. Further
 * dependency properties supply the rows, the add and remove captions, the move-button visibility
 * and two element slots. Button handlers either raise OnAdd, OnDelete, OnMoveUp and OnMoveDown for
 * subscribers, or close a popup held in Tag.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls.Primitives;
using Welnovel.Panel.UI.ExtControls.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common.Properties;

namespace Welnovel.Panel.UI.ExtControls.Common.UserControls
{
     /// <summary>
     /// Программируемые параметры
     /// </summary>
     public partial class ProgrammableParamsControl
     {
          #region ctors
          public ProgrammableParamsControl()
          {
               InitializeComponent();
               SetBindings();
          }
          #endregion
          
          #region private methods

          /// <summary>
          /// None of these bindings sets Source, ElementName or RelativeSource, so every path
          /// resolves against this control's DataContext. Tag in these paths is therefore the data
          /// context's Tag, not the control's own Tag that ApplyClick reads.
          /// </summary>
          private void SetBindings()
          {

               var blowingBinding = new System.Windows.Data.MultiBinding
                                    {
                                         ConverterParameter = this,
                                         Converter = new BlowingConverter()
                                    };

               // Path indexers pass their arguments as strings, so this reads the data context's
               // Tag with the key Channel.
               blowingBinding.Bindings.Add(new System.Windows.Data.Binding("Tag[Channel].Assigned"));
               // The three comma-separated indexer arguments H, 1 and Blowing are converted by WPF
               // to the indexer's parameter types; the next line differs only in the second
               // argument.
               blowingBinding.Bindings.Add(new System.Windows.Data.Binding("Owner.Params[H,1,Blowing].Assigned"));
               blowingBinding.Bindings.Add(new System.Windows.Data.Binding("Owner.Params[H,2,Blowing].Assigned"));


               var prelaunchBinding = new System.Windows.Data.MultiBinding
                                      {
                                           ConverterParameter = this,
                                           Converter = new PrelaunchConverter()
                                      };
               // The first two inputs read Tag entries under two spellings of the key, Prelnch and
               // Prelaunch.
               prelaunchBinding.Bindings.Add(new System.Windows.Data.Binding("Tag[Prelnch].Assigned"));
               prelaunchBinding.Bindings.Add(new System.Windows.Data.Binding("Tag[Prelaunch].Assigned"));
               // A binding with no path yields the data context object itself, so the converter
               // gets that object as its third value; OneWay keeps it from being written back.
               prelaunchBinding.Bindings.Add(new System.Windows.Data.Binding
                                             {
                                                  Mode = System.Windows.Data.BindingMode.OneWay
                                             });
               // The fourth input is the Assigned value of the data context itself.
               prelaunchBinding.Bindings.Add(new System.Windows.Data.Binding("Assigned"));

               var analysisBinding = new System.Windows.Data.MultiBinding
                                     {
                                          ConverterParameter = this,
                                          Converter = new AnalysisTimeConverter()
                                     };

               // Same channel input as the blowing binding, followed by the AnalysisTime entries
               // for indices 1 and 2.
               analysisBinding.Bindings.Add(new System.Windows.Data.Binding("Tag[Channel].Assigned"));
               analysisBinding.Bindings.Add(new System.Windows.Data.Binding("Owner.Params[H,1,AnalysisTime].Assigned"));
               analysisBinding.Bindings.Add(new System.Windows.Data.Binding("Owner.Params[H,2,AnalysisTime].Assigned"));

               // Prelaunch, Blowing and AnalysisTime bind two-way by default, and these
               // multi-bindings set no mode, so they act two-way. Assigning one of these
               // properties sends the value back through the converter's ConvertBack.
               SetBinding(BlowingProperty, blowingBinding);
               SetBinding(PrelaunchProperty, prelaunchBinding);
               SetBinding(AnalysisTimeProperty, analysisBinding);
          }

          #endregion

          #region properties

          /// <summary>
          /// Строки программы
          /// </summary>
          public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable),
               typeof(ProgrammableParamsControl), new PropertyMetadata(null));

          /// <summary>
          /// Rows shown by the control; null until set.
          /// </summary>
          public IEnumerable ItemsSource
          {
               get
               {
                    return (IEnumerable)GetValue(ItemsSourceProperty);
               }
               set
               {
                    SetValue(ItemsSourceProperty, value);
               }
          }

          /// <summary>
          /// Надпись кнопки добавления
          /// </summary>
          public static readonly DependencyProperty AddButtonContentProperty = DependencyProperty.Register("AddButtonContent", typeof(object),
               typeof(ProgrammableParamsControl), new PropertyMetadata("+"));

          /// <summary>
          /// Typed as object with a default of "+".
          /// </summary>
          public object AddButtonContent
          {
               get
               {
                    return GetValue(AddButtonContentProperty);
               }
               set
               {
                    SetValue(AddButtonContentProperty, value);
               }
          }

          /// <summary>
          /// Надпись кнопки удаления
          /// </summary>
          public static readonly DependencyProperty RemoveButtonContentProperty = DependencyProperty.Register("RemoveButtonContent", typeof(object),
               typeof(ProgrammableParamsControl), new PropertyMetadata("-"));

          /// <summary>
          /// Typed as object with a default of "-".
          /// </summary>
          public object RemoveButtonContent
          {
               get
               {
                    return GetValue(RemoveButtonContentProperty);
               }
               set
               {
                    SetValue(RemoveButtonContentProperty, value);
               }
          }

          /// <summary>
          /// Collapsed by default, so the move buttons stay hidden unless this is set otherwise.
          /// </summary>
          public static readonly DependencyProperty MoveButtonsVisibilityProperty = DependencyProperty.Register("MoveButtonsVisibility", typeof(Visibility),
               typeof(ProgrammableParamsControl), new PropertyMetadata(Visibility.Collapsed));
          /// <summary>
          /// Видимость кнопок перемещения вверх/вниз
          /// </summary>
          public Visibility MoveButtonsVisibility
          {
               get
               {
                    return (Visibility)GetValue(MoveButtonsVisibilityProperty);
               }
               set
               {
                    SetValue(MoveButtonsVisibilityProperty, value);
               }
          }


          /// <summary>
          /// Предварительный запуск для выбранного канала
          /// </summary>
          public static readonly DependencyProperty PrelaunchProperty = DependencyProperty.Register("Prelaunch", typeof(bool?),
               typeof(ProgrammableParamsControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

          /// <summary>
          /// Nullable, and null until the multi-binding supplies a value.
          /// </summary>
          public bool? Prelaunch
          {
               get
               {
                    return (bool?)GetValue(PrelaunchProperty);
               }
               set
               {
                    SetValue(PrelaunchProperty, value);
               }
          }

          public static readonly DependencyProperty BlowingProperty = DependencyProperty.Register("Blowing", typeof(bool?),
               typeof(ProgrammableParamsControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

          /// <summary>
          /// Nullable and null by default; it is fed by the blowing multi-binding.
          /// </summary>
          public bool? Blowing
          {
               get
               {
                    return (bool?)GetValue(BlowingProperty);
               }
               set
               {
                    SetValue(BlowingProperty, value);
               }
          }

          /// <summary>
          /// Время выбранного канала
          /// </summary>
          public static readonly DependencyProperty AnalysisTimeProperty = DependencyProperty.Register("AnalysisTime", typeof(double),
               typeof(ProgrammableParamsControl), new FrameworkPropertyMetadata(0.0,FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

          /// <summary>
          /// Defaults to 0.0 and is fed by the analysis multi-binding.
          /// </summary>
          public double AnalysisTime
          {
               get
               {
                    return (double)GetValue(AnalysisTimeProperty);
               }
               set
               {
                    SetValue(AnalysisTimeProperty, value);
               }
          }

          /// <summary>
          /// Registered as EditorTemplate but read and written through the EditorControl wrapper.
          /// </summary>
          public static readonly DependencyProperty EditorTemplateProperty = DependencyProperty.Register("EditorTemplate", typeof(UIElement),
               typeof(ProgrammableParamsControl), new PropertyMetadata(null));
          /// <summary>
          /// Для будущего использования
          /// </summary>
          public UIElement EditorControl
          {
               get
               {
                    return (UIElement)GetValue(EditorTemplateProperty);
               }
               set
               {
                    SetValue(EditorTemplateProperty, value);
               }
          }

          /// <summary>
          /// Registered as GraphicTemplate but read and written through the GraphicControl wrapper.
          /// </summary>
          public static readonly DependencyProperty GraphicTemplateProperty = DependencyProperty.Register("GraphicTemplate", typeof(UIElement),
               typeof(ProgrammableParamsControl), new PropertyMetadata(null));
          /// <summary>
          /// Для будущего использования
          /// </summary>
          public UIElement GraphicControl
          {
               get
               {
                    return (UIElement)GetValue(GraphicTemplateProperty);
               }
               set
               {
                    SetValue(GraphicTemplateProperty, value);
               }
          }
          #endregion

          #region UI event handlers

          /// <summary>
          /// The add and delete buttons only raise events; changing the rows is left to
          /// subscribers.
          /// </summary>
          private void AddClick(object sender, RoutedEventArgs e)
          {
               RaiseOnAdd();
          }

          private void DeleteClick(object sender, RoutedEventArgs e)
          {
               RaiseOnDelete();
          }
          public event EventHandler OnAdd;

          /// <summary>
          /// The handler is copied to a local first, so an unsubscribe between the null check and
          /// the call cannot leave a null delegate; being virtual lets subclasses change how the
          /// event is raised.
          /// </summary>
          protected virtual void RaiseOnAdd()
          {
               var handler = OnAdd;
               if (handler != null) handler(this, EventArgs.Empty);
          }

          public event EventHandler OnDelete;

          protected virtual void RaiseOnDelete()
          {
               var handler = OnDelete;
               if (handler != null) handler(this, EventArgs.Empty);
          }

          public event EventHandler OnMoveUp;

          /// <summary>
          /// Same copy-then-invoke pattern as RaiseOnAdd.
          /// </summary>
          protected virtual void RaiseOnMoveUp()
          {
               var handler = OnMoveUp;
               if (handler != null) handler(this, EventArgs.Empty);
          }

          public event EventHandler OnMoveDown;

          protected virtual void RaiseOnMoveDown()
          {
               var handler = OnMoveDown;
               if (handler != null) handler(this, EventArgs.Empty);
          }

          /// <summary>
          /// Closes the popup only when this control's Tag holds a Popup; any other Tag, including
          /// null, leaves everything as it is.
          /// </summary>
          private void ApplyClick(object sender, RoutedEventArgs e)
          {
               var popup = Tag as Popup;
               if (popup == null)
                    return;
               popup.IsOpen = false;
          }

          /// <summary>
          /// The up and down buttons raise OnMoveUp and OnMoveDown with EventArgs.Empty.
          /// </summary>
          private void UpClick(object sender, RoutedEventArgs e)
          {
               RaiseOnMoveUp();
          }

          private void DownClick(object sender, RoutedEventArgs e)
          {
               RaiseOnMoveDown();
          }

          #endregion
     }
}
