/*
 * Keeps a double Value and its editable text in step. ViewToValue parses the text, clamps it to
 * Min..Max and redraws it, while RefreshView writes Value back as text, using Format when the text
 * box is unfocused or AlwaysRounded is set. Up and Down commit pending text first, then step by
 * Delta or jump to a delegate-supplied value. Redraws are held back until the final clamp. A weak
 * PropertyChanged subscription to the Format object redraws the text when that object changes
 * internally.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Controls.Common
{
    public class DoubleSpinEdit : ProtoSpinEdit<double>, System.Windows.IWeakEventListener
    {        
        public DoubleSpinEdit()
        {
			Delta = 0.1;
            // FormatChanged does not run for the metadata default, so the default Format must be
            // subscribed here.
            SubscribeFormatChange();
        }

				protected override void OnLostFocus(object sender, RoutedEventArgs e)
				{
					ViewToValue();
					_justFocused = false;
				}

				protected override void OnGotFocus(object sender, RoutedEventArgs e)
				{
					RefreshView();
					((TextBox)sender).SelectAll();
					// The click that focuses the box can collapse the SelectAll above into a
					// caret, so this flag lets the first empty selection re-select everything
					// once.
					_justFocused = true;
				}

				protected override void OnMouseUp(object sender, MouseButtonEventArgs e)
				{
					var tb = ((TextBox)sender);
					if(_justFocused && tb.SelectionLength == 0)
					{
						((TextBox)sender).SelectAll();
						_justFocused = false;
					}
				}

				protected override void OnSelectionChanged(object sender, RoutedEventArgs e)
				{
					var tb = ((TextBox)sender);
					if (_justFocused && tb.SelectionLength == 0)
					{
						_justFocused = false;
						((TextBox)sender).SelectAll();
					}
				}

        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(DigitFormat), typeof(DoubleSpinEdit), new UIPropertyMetadata(DigitFormat.DefaultFormat, FormatChanged));

        private static void FormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleSpinEdit)d).SubscribeFormatChange();
            ((DoubleSpinEdit)d).RefreshView();
        }

        private void SubscribeFormatChange()
        {
            if (Format == null)
                return;
            // Removing before adding keeps repeated calls from stacking duplicate listeners;
            // string.Empty listens to every property name.
            System.ComponentModel.PropertyChangedEventManager.RemoveListener((System.ComponentModel.INotifyPropertyChanged)Format, this, string.Empty);
            System.ComponentModel.PropertyChangedEventManager.AddListener((System.ComponentModel.INotifyPropertyChanged)Format, this, string.Empty);
        }

		public DigitFormat Format
        {
			get { return (DigitFormat)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
        }

				private int _round = 8;

				public int Round
				{
					get { return _round; }
					set
					{
						// Capped at 15, the largest digit count Math.Round accepts; setting 20
						// stores 15, and a negative value disables rounding in ShiftValue.
						_round = Math.Min(15, value);
					}
				}

				public Func<double> NextValueDelegate { get; set; }

				private double NextValue()
				{
					// NaN means no delegate, and Up then falls back to stepping by Delta; a
					// delegate returning NaN has the same effect.
					return NextValueDelegate == null ? double.NaN : NextValueDelegate();
				}

				public Func<double> PrevValueDelegate { get; set; }

				private double PrevValue()
				{
					return PrevValueDelegate == null ? double.NaN : PrevValueDelegate();
				}

        internal bool Rounded { get { return !IsTextBoxFocused || AlwaysRounded; } }
			
	    public bool AlwaysRounded {get ; set;}

			protected override void OnDependencyPropertyChanged(string name)
			{
				RefreshView();
			}


			protected override void RefreshView()
			{
				if (_blockRefresh)
					return;

				// While focused and not AlwaysRounded, ToStringEx is used instead, so Format does
				// not alter the text the user is typing.
				TextValue = Rounded ? Format.ToString(Value, null) : Value.ToStringEx();

				// Cleared so CheckTextChanged will not reparse text that already matches Value.
				TextValueIsChanged = false;
			}

			protected override void ViewToValue()
			{
				Value = Utils.ToDouble(TextValue, Value).MakeInRange(Min, Max);				
				RefreshView();
			}

			protected override void BorderValuesChanged()
			{			
				Value = Value.MakeInRange(Min, Max);
				RefreshView();
			}

			private bool _blockRefresh;
		  private bool _justFocused;

			private bool BlockRefresh
			{
				get { return _blockRefresh; }
				set
				{
					_blockRefresh = value;
					if (!value)
					{
						RefreshView();
					}
				}
			}

			protected override void Up()
			{
				// While blocked, every RefreshView call returns at once; setting it back to false
				// redraws exactly once after the clamp.
				BlockRefresh = true;
				// Typed but uncommitted text counts first: with text "2.35" and Delta 0.1, Value
				// becomes 2.35, then Math.Round(2.45, 8) gives 2.45.
				CheckTextChanged();
				var v = NextValue();

				if (double.IsNaN(v))
					ShiftValue(Delta);
				else
				{
					Value = v;
				}

				BorderValuesChanged();
				BlockRefresh = false;
			}

			protected override void Down()
			{
				BlockRefresh = true;
				CheckTextChanged();
				var v = PrevValue();

				if (double.IsNaN(v))
					ShiftValue(-Delta);
				else
				{
					Value = v;
				}

				BorderValuesChanged();
				BlockRefresh = false;
			}

			private void CheckTextChanged()
			{
				if (TextValueIsChanged)
					ViewToValue();
			}

			private void ShiftValue(double delta)
			{
				// Rounding removes binary drift: 0.1 + 0.2 is 0.30000000000000004, and rounding to
				// 8 digits gives 0.3.
				if (Round >= 0)
					Value = Math.Round(Value + delta, Round, MidpointRounding.AwayFromZero);
				else
					Value += delta;
			}

			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				RefreshView();
				return true;
			}
	}
}
