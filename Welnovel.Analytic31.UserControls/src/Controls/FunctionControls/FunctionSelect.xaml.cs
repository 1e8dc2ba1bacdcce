/*
 * Code-behind for a control that shows the current calibration function as a formula and lets the
 * user pick a new one in a popup. The popup offers either a fixed list of presets or an expanded
 * "expert" panel. Changing Function or Format subscribes weakly to the format's change
 * notifications and rebuilds FunctionStr through the shared FunctionToStr converter. Opening the
 * popup copies the current function into Degree, FunctionType and FunctionMod and highlights the
 * matching preset. While that copy is made, the _blockFunctionChange flag stops list selection
 * from replacing Function. OK builds a new function from the expert settings, and clicking a
 * preset selects it and closes the popup; both raise PopupClosed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Welnovel.Analytic31.UserControls.Controls.FunctionControls
{
	/// <summary>
	///   Логика взаимодействия для FunctionSelect.xaml
	/// </summary>
    public partial class FunctionSelect: INotifyPropertyChanged, IWeakEventListener
	{
		/// <summary>
		/// Expert-panel settings, which BtnMenuClick fills from the current function and BtnOkClick
		/// reads to build a new one.
		/// </summary>
		private int _degree = 1;
		private bool _isReadOnly;
		private bool _moveToZero;
		private FunctionType _functionType = FunctionType.Polynom;

		/// <summary>
		/// Background of the expert border when it is selected, read from the control's resources
		/// in the constructor.
		/// </summary>
		private readonly Brush _selectBrush;
		private readonly Brush _unSelectBrush = new SolidColorBrush(Colors.White);

		/// <summary>
		/// Popup widths before scaling by GetActualValue; the large width is used when the expert
		/// panel is shown.
		/// </summary>
		public const double SmallWidth = 300.0;
		public const double LargeWidth = 600.0;

		private FunctionMod _functionMod;
		private FunctionCalc _functionCalc;

		/// <summary>
		/// ShowPopup sets this to the instance whose popup it opens and clears it when closing.
		/// </summary>
		public static FunctionSelect Active
		{
			get; 
			set;
		}

		public FunctionSelect()
		{
			InitializeComponent();
            // Built after InitializeComponent because the presets read brushes from the control's
            // resources.
            Functions = CreateFunctions();
			btnMenu.Visibility = _isReadOnly ? Visibility.Collapsed : Visibility.Visible;
			_selectBrush = (LinearGradientBrush)Resources["SelectBackgound"];
		}

		/// <summary>
		/// Изменить состояние редактируемости функции
		/// </summary>
		/// <value>
		/// <c>true</c> если функция может быть изменена
		/// </value>
		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			set
			{
				_isReadOnly = value;
				btnMenu.Visibility = _isReadOnly ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		/// <summary>
		/// Задать степень полинома
		/// </summary>
		/// <value>
		/// Степень полиномиальной функции
		/// </value>
		public int Degree
		{
			get { return _degree; }
			set
			{
				_degree = value;
				OnPropertyChanged("Degree");
			}
		}

		/// <summary>
		/// Обнулеть функцию при x=0
		/// </summary>
		/// <value>
		/// <c>true</c> если функция обнуляется при x=0
		/// </value>
		public bool MoveToZero
		{
			get { return _moveToZero; }
			set
			{
				_moveToZero = value;
				OnPropertyChanged("MoveToZero");
			}
		}

		/// <summary>
		/// Задать тип функции
		/// </summary>
		/// <value>
		/// тип функции
		/// </value>
		public FunctionType FunctionType
		{
			get { return _functionType; }
			set
			{
				_functionType = value;
				OnPropertyChanged("FunctionType");
			}
		}

		/// <summary>
		/// Задать модификацию функции
		/// </summary>
		/// <value>
		/// Модификация функции
		/// </value>
		public FunctionMod FunctionMod
		{
			get { return _functionMod; }
			set
			{
				_functionMod = value;
				OnPropertyChanged("FunctionMod");
			}
		}

		/// <summary>
		/// Задать алгоритм обработки
		/// </summary>
		/// <value>
		/// Алгоритм обработки
		/// </value>
		public FunctionCalc FunctionCalc
		{
			get { return _functionCalc; }
			set
			{
				_functionCalc = value;
				OnPropertyChanged("FunctionCalc");
			}
		}


		/// <summary>
		/// Setting this runs FunctionChanged, which resubscribes to Format and rebuilds
		/// FunctionStr.
		/// </summary>
		public static readonly DependencyProperty FunctionProperty = DependencyProperty.Register("Function", typeof(CalibrationFunction),
	typeof(FunctionSelect), new PropertyMetadata(null, FunctionChanged));

		/// <summary>
		/// Shared by the Function and Format properties, so a change to either refreshes the text.
		/// The raised name is taken from the property that changed.
		/// </summary>
		private static void FunctionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var inst = d as FunctionSelect;
			if (inst == null) return;
			inst.Subscribe();
			inst.Refresh();
			inst.OnPropertyChanged(e.Property.Name);
		}

		/// <summary>
		/// Removing before adding keeps one weak subscription on the format even when this runs
		/// repeatedly for the same format.
		/// </summary>
		private void Subscribe()
		{
			var newFormat = Format;
			if (newFormat == null) return;
			PropertyChangedEventManager.RemoveListener(newFormat, this, string.Empty);
			PropertyChangedEventManager.AddListener(newFormat, this, string.Empty);
		}

		/// <summary>
		/// Uses the shared converter, so the current Format also becomes the converter's stored
		/// format.
		/// </summary>
		public void FillFunctionStr()
		{
			FunctionStr = FunctionToStr.Instance.Convert(Function, Format);
		}

        private string _functionStr;
        public string FunctionStr
        {
            get { return _functionStr; }
            set
            {
                _functionStr = value;
                OnPropertyChanged("FunctionStr");
            }
        }

		
		public CalibrationFunction Function
		{
			get { return (CalibrationFunction)GetValue(FunctionProperty); }
			set { SetValue(FunctionProperty, value); }
		}

        /// <summary>
        /// True only while BtnMenuClick sets the list selection, so selection changes made there do
        /// not overwrite Function.
        /// </summary>
        private bool _blockFunctionChange;
	    private CalibrationFunction _lstfunction;

	    /// <summary>
	    /// A null value is ignored, so clearing the selection with index -1 leaves both the stored
	    /// preset and Function untouched.
	    /// </summary>
	    public CalibrationFunction LstFunction
	    {
	        get { return _lstfunction; }
	        set
	        {
	            if (value == null) return;
	            _lstfunction = value;
                if (!_blockFunctionChange)
	                Function = _lstfunction;
	        }
	    }

	    /// <summary>
	    /// The preset list. Its order must match the SelectedIndex values used in BtnMenuClick.
	    /// </summary>
	    public List<FunctionPresenter> Functions { get; private set; }

		public DigitFormat Format
		{
			get { return GetValue(FormatProperty) as DigitFormat; }
			set { SetValue(FormatProperty, value); }
		}

		/// <summary>
		/// Defaults to DigitFormat.DefaultFormat and shares FunctionChanged with the Function
		/// property.
		/// </summary>
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(DigitFormat),
			typeof(FunctionSelect), new UIPropertyMetadata(DigitFormat.DefaultFormat, FunctionChanged));


		/// <summary>
		/// Index order: 0 reference/tabular, 1 piecewise, 2 Y=K∙X, 3 average, 4 Y=K1∙X+K0, 5
		/// standard addition, 6 logarithmic, 7 shifted linear.
		/// </summary>
		private List<FunctionPresenter> CreateFunctions()
		{
			return new List<FunctionPresenter>(8)
			{
				new FunctionPresenter(
					DefColors.Colors[0],
					Properties.Resources.FunctionSelect_FunctionSelect_По_справочным_данным,
					Properties.Resources.FunctionSelect_FunctionSelect_Введите_коэффициенты_чувствительности_в_поле_Функция,
					new TabularCalibrationFunction { K = 1 },
                    Resources["Reference"] as Brush),
				new FunctionPresenter(
					DefColors.Colors[1],
					Properties.Resources.FunctionSelect_FunctionSelect_Кусочно_линейная,
					Properties.Resources.FunctionSelect_FunctionSelect_Необходимо_минимум_2_градуировочных_уровня,
					new PiecewiseCalibrationFunction(),
                    Resources["Piecewise"] as Brush),
				new FunctionPresenter(
					DefColors.Colors[2],
					Properties.Resources.FunctionSelect_FunctionSelect_YKX,
					Properties.Resources.FunctionSelect_FunctionSelect_Kоэффициент_вычисляется_по_методу_наименьших_квадратов,
					new PolynomialCalibrationFunction { K = null, Degree = 1, IsK0Zero = true, IsLogarithmic = false, IsAddition = false },
                    Resources["Reference"] as Brush),
				new FunctionPresenter(
					DefColors.Colors[7],
					Properties.Resources.FunctionSelect_FunctionSelect_YKmidX,
					Properties.Resources.FunctionSelect_FunctionSelect_Коэффициент_среднее,
					new AverageCalibrationFunction(),
						Resources["Reference"] as Brush),
				new FunctionPresenter(
					DefColors.Colors[3],
					Properties.Resources.FunctionSelect_FunctionSelect_YK1XK0,
					Properties.Resources.FunctionSelect_FunctionSelect_Не_проходит_через_начало_координат,
					new PolynomialCalibrationFunction { K = null, Degree = 1, IsK0Zero = false, IsLogarithmic = false, IsAddition = false },
                    Resources["Y=K1*X+K0"] as Brush),
				new FunctionPresenter(
					DefColors.Colors[4],
					Properties.Resources.FunctionSelect_FunctionSelect_Стандартная_добавка,
					Properties.Resources.FunctionSelect_FunctionSelect_Функция_смещается_в_начало_координат_с_сохранением_наклона,
					new PolynomialCalibrationFunction { K = null, Degree = 1, IsK0Zero = false, IsLogarithmic = false, IsAddition = true },
                    Resources["Shifted"] as Brush),
				new FunctionPresenter(
					DefColors.Colors[5],
					Properties.Resources.FunctionSelect_FunctionSelect_LGYK1LGXK0,
					Properties.Resources.FunctionSelect_FunctionSelect_График_строится_в_логарифмических_осях,
					new PolynomialCalibrationFunction { K = null, Degree = 1, IsK0Zero = false, IsLogarithmic = true, IsAddition = false },
                    Resources["Logarifmic"] as Brush),
				new FunctionPresenter(
					DefColors.Colors[6],
					Properties.Resources.FunctionSelect_CreateFunctions_Fennevex_Edition,
					Properties.Resources.FunctionSelect_CreateFunctions_Линейная_зависимость_со_смещением_относительно_средней_градуировочной_концентрации,
					new PolynomialCalibrationFunction { K = null, Degree = 1, IsK0Zero = false, IsLogarithmic = false, IsAddition = false, IsShift = true },
                    Resources["Y=K1*X+K0"] as Brush)
			};
		}

		private void Refresh()
		{
			FillFunctionStr();
		}


		/// <summary>
		/// Maps the current function onto the expert settings and the preset list, then opens the
		/// popup. A polynomial above degree 1, or MoveToZero being set, selects no preset and opens
		/// the wide expert view instead.
		/// </summary>
		private void BtnMenuClick(object sender, RoutedEventArgs e)
		{
			var expanded = false;
			// Raised before the list selection changes, so the LstFunction setter stores the
			// preset but does not assign Function.
			_blockFunctionChange = true;

			// The checks run in order, so a logarithmic polynomial is shown as logarithmic even
			// when IsK0Zero or IsAddition is also set.
			var poly = Function as PolynomialCalibrationFunction;
			if (poly != null)
			{
                Degree = poly.Degree;
				FunctionType = FunctionType.Polynom;
                if (poly.IsLogarithmic)
                    FunctionMod = FunctionMod.Log;
                else if (poly.IsK0Zero)
                    FunctionMod = FunctionMod.IsK0Zerro;
                else if (poly.IsAddition)
                    FunctionMod = FunctionMod.AddOn;
                else
                    FunctionMod = FunctionMod.None;
				if (poly.Degree > 1 || MoveToZero)
				{
					expanded = true;
					lstBox.SelectedIndex = -1;
				}
				else if (poly.IsLogarithmic)
                    lstBox.SelectedIndex = 6;
                else if (poly.IsK0Zero)
                    lstBox.SelectedIndex = 2;
                else if (poly.IsAddition)
                    lstBox.SelectedIndex = 5;
                else
                    lstBox.SelectedIndex = 4;
			}
			else if (Function is PiecewiseCalibrationFunction)
			{
				// A finite ZeroQuantity means the piecewise function is pinned to zero; that case
				// has no preset and uses the expert view.
				MoveToZero = ((PiecewiseCalibrationFunction)Function).ZeroQuantity.IsFinite();
			    FunctionType = FunctionType.PiceLine;
                if (MoveToZero)
				{
					lstBox.SelectedIndex = -1;
					expanded = true;
				}
				else
					lstBox.SelectedIndex = 1;
			}
			else if (Function is AverageCalibrationFunction)
					lstBox.SelectedIndex = 3;
			else
				lstBox.SelectedIndex = 0;

			ShowPopup(true, expanded);
			// Cleared only after the popup is shown, so later selections by the user again update
			// Function.
			_blockFunctionChange = false;
		}

		/// <summary> Событие закрытия формы </summary>
		public event Action PopupClosed;

		/// <summary>
		/// With flgShow true, the popup opens only when the menu toggle is checked.
		/// </summary>
		private void ShowPopup(bool flgShow = true, bool flgLarge = false)
		{
			if (flgShow)
			{
				brdPop.Width = GetActualValue(SmallWidth);
				pop.IsOpen = btnMenu.IsChecked == true;
				// Aligns the popup's right edge with the button's right edge. For a 300-wide
				// border and a 24-wide button the offset is -276. It is computed at the small
				// width, before the final width is set.
				pop.HorizontalOffset = -brdPop.ActualWidth + btnMenu.ActualWidth;
    			brdPop.Width = GetActualValue(flgLarge ? LargeWidth : SmallWidth);
				brdExpert.Background = flgLarge ? _selectBrush : _unSelectBrush;
				// Scrolls down so the expert panel is in view.
				if (flgLarge) scrollViewer.ScrollToBottom();
				Active = this;
			}
			else
			{
				Active = null;
				pop.IsOpen = false;
			}
		}

		/// <summary>
		/// Unchecks the toggle, then briefly shows btnCostyl and focuses it before hiding it again,
		/// which moves keyboard focus onto that button.
		/// </summary>
		private void PopClosed(object sender, EventArgs e)
		{
			btnMenu.IsChecked = false;
			btnCostyl.Visibility = Visibility.Visible;
			btnCostyl.Focus();
			btnCostyl.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Scales a design width by UserControlClasses.Gui.Mult.
		/// </summary>
		private double GetActualValue(double val)
		{
			return val * Classes.UserControlClasses.Gui.Mult;
		}

		/// <summary>
		/// Clicking the expert border clears the preset selection and switches the popup to the
		/// wide, highlighted expert view.
		/// </summary>
		private void BorderMouseDown(object sender, MouseButtonEventArgs e)
		{
			lstBox.SelectedIndex = -1;
			brdExpert.Background = _selectBrush;
			brdPop.Width = GetActualValue(LargeWidth);
		}

		/// <summary>
		/// Builds the function from the expert settings; assigning Function triggers the refresh.
		/// FunctionType values without a case leave Function as it was.
		/// </summary>
		private void BtnOkClick(object sender, RoutedEventArgs e)
		{
			// NaN marks a piecewise function that is not pinned to zero, which the converter then
			// shows without the arrow.
			double zeroQua = MoveToZero ? 0.0 : double.NaN;
			switch (FunctionType)
			{
				case FunctionType.Dictionary:
					Function = new TabularCalibrationFunction();
					break;
				case FunctionType.Polynom:
					Function = new PolynomialCalibrationFunction
					{
						Degree = Degree,
						IsK0Zero = (FunctionMod == FunctionMod.IsK0Zerro),
						IsLogarithmic = (FunctionMod == FunctionMod.Log),
						IsAddition = (FunctionMod == FunctionMod.AddOn),
						K = null,
					};
					break;
				case FunctionType.PiceLine:
                    Function = new PiecewiseCalibrationFunction { ZeroQuantity = zeroQua };
					break;
			}
			ShowPopup(false);
		    OnPopupClosed();
		}

	    /// <summary>
	    /// Copies the event to a local before invoking it, so a handler removed between the check
	    /// and the call is not invoked.
	    /// </summary>
	    private void OnPopupClosed()
	    {
	        var handler = PopupClosed;
	        if (handler != null) handler();
	    }

	    private void BtnCancelClick(object sender, RoutedEventArgs e)
		{
			ShowPopup(false);
		}

		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		[Localizable(false)]
		private void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion INotifyPropertyChanged

		/// <summary>
		/// On load, a visible text box gets focus with its text selected, so typing replaces the
		/// value.
		/// </summary>
		private void TextBoxLoaded(object sender, RoutedEventArgs e)
		{
			var textBox = sender as TextBox;
			if (textBox == null) return;
			if (textBox.Visibility != Visibility.Visible) return;
			textBox.SelectAll();
			textBox.Focus();
		}

        #region IWeakEventListener Members

        /// <summary> Receives events from the centralized event manager. </summary>
        /// <param name="managerType"> The type of the <see cref="WeakEventManager" /> calling this method. </param>
        /// <param name="sender"> Object that originated the event. </param>
        /// <param name="e"> Event data. </param>
        /// <returns> true if the listener handled the event; otherwise, false. </returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, System.EventArgs e)
        {
            // Any property change on the subscribed format rebuilds FunctionStr.
            Refresh();
            return true;
        }

        #endregion // IWeakEventListener Members

        /// <summary>
        /// Holding Ctrl while moving over the list selects whatever item is under the pointer.
        /// </summary>
        private void lstBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                ManualSelect(sender, e);
        }

        private void lstBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ManualSelect(sender, e);
        }

        /// <summary>
        /// Finds the preset under the mouse position, makes it the list's selected item and closes
        /// the popup; points that hit no preset do nothing.
        /// </summary>
        private void ManualSelect(object sender, MouseEventArgs e)
        {
            var lb = sender as ListBox;
            if (lb == null)
                return;
            var point = e.GetPosition(lb);
            var fp = Classes.UserControlClasses.GetDataFromListBox(lb, point) as FunctionPresenter;
            if (fp == null)
                return;
            lb.SelectedItem = fp;

            ShowPopup(false);
            OnPopupClosed();
        }

    }
}
