/*
 * Code-behind for a WPF editor of the model's methods. Setting Model selects its first method.
 * Setting Method passes that method's Stages to two child stage controls and raises change
 * notification. The AddMode and RemoveMode handlers either add a method with a unique name and
 * select it, or remove the current method and select whatever RemoveMethod returns. Load, unload
 * and key events are forwarded to OrderDictionary, and the mouse wheel scrolls scView with a
 * minimum step.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ASCommon;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.TDS.Classes;

namespace Welnovel.Panel.Periphery.TDS.UserControls
{
	public partial class Mode : INotifyPropertyChanged, IControl
	{
		public Mode()
		{
			InitializeComponent();
		}
		
		private TDSMethod _method;
		public TDSMethod Method
		{
			get { return _method; }
			set
			{
				_method = value;
				Init();
				OnPropertyChanged("Method");
			}
		}

		private TDSModel _model;
		public TDSModel Model
		{
			get { return _model; }
			set
			{
				_model = value;
				// A null model leaves Method as it was. An empty Methods list sets Method to null,
				// and Init then leaves the child controls' Stages unchanged.
				if (_model != null)
					Method = _model.Methods.FirstOrDefault();
				OnPropertyChanged("Model");
			}
		}

		private void Init()
		{
			if (_method == null)
				return;
			methodControlSpec.Stages = _method.Stages;
			methodControl.Stages = _method.Stages;
		}

		public IEnumerable<IPluginCommand> Commands
		{
			get
			{
				yield return TDSCommands.AddMode;
				yield return TDSCommands.RemoveMode;
			}
		}

		public FrameworkElement Control
		{
			get { return this; }
		}

		private string _title = Properties.Resources.Mode_Title;

		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}

		private Brush _titleForeground = new SolidColorBrush(Colors.Black);
		
		public Brush TitleForeground
		{
			get { return _titleForeground; }
			set
			{
				_titleForeground = value;
				OnPropertyChanged("TitleForeground");
			}
		}

		private bool _isActive;

		public bool IsActive
		{
			get { return _isActive; }
			set
			{
				_isActive = value;
				OnPropertyChanged("IsActive");
			}
		}

		public void Inform(ControlEvent ev)
		{
		}

		public void SetModel<T>(ASBaseModel<T> model)
			where T : ASStage
		{
			Model = model as TDSModel;
		}

		private bool _isExecuted;

		public bool IsExecuted
		{
			get { return _isExecuted; }
			set
			{
				_isExecuted = value;
				OnPropertyChanged("IsExecuted");
			}
		}

		public void ChromConfigChanged()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private void GridPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// The step is a quarter of Delta, but at least 10 pixels in either direction. For
			// example, Delta 120 scrolls up by 30, Delta -20 scrolls down by 10, and Delta 0
			// scrolls up by 10. Marking the event handled stops it from tunnelling to child
			// controls.
			int offset = e.Delta / 4;
			if (e.Delta < 0 && offset > -10)
				offset = -10;
			else if (e.Delta >= 0 && offset < 10)
				offset = 10;
			scView.ScrollToVerticalOffset(scView.VerticalOffset - offset);
			e.Handled = true;
		}

		public bool RemoveModeCanExecute(object o)
		{
			if (Model == null)
				return false;
			// At least one method must always remain.
			return Model.Methods.Count > 1;
		}

		public void RemoveModeExecuted(object o)
		{
			Method = Model.RemoveMethod(Method);
		}

		public bool AddModeCanExecute(object o)
		{
			return Model != null;
		}

		public void AddModeExecuted(object o)
		{
			var newMethod = new TDSMethod
			{
				Name = GetUniqueNewMethodName()
			};
			Model.Methods.Add(newMethod);
			Method = newMethod;
		}

		[Localizable(false)]
		private string GetUniqueNewMethodName()
		{
			// The base name is tried first, then "name (1)", "name (2)" and so on. For example, if
			// the base name and "(1)" are both taken, the result is "name (2)".
			var name = ASStatic.NewMethodName;
			var i = 1;
			while(Model.Methods.Any(a=>a.Name == name))
				name = string.Format("{0} ({1})", ASStatic.NewMethodName, i++);
			return name;
		}

		private void ControlLoaded(object sender, RoutedEventArgs e)
		{
			OrderDictionary.ControlLoaded(sender);
		}

		private void ControlUnLoaded(object sender, RoutedEventArgs e)
		{
			OrderDictionary.ControlUnLoaded(sender);
		}

		private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			OrderDictionary.PreviewKeyDown(sender, e);
		}

		private void TextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			var tb = sender as TextBox;
			if (tb == null)
				return;
			// Focusing a text box selects all of its text, so typing replaces it.
			tb.SelectAll();
		}
	}
}
