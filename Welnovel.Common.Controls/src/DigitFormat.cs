/*
 * Holds one number-display setting (a decimal or significant digit count, exponential notation,
 * rounding mode and whether an error is shown) and turns doubles, optionally with an error, into
 * invariant-culture text. Every property setter raises PropertyChanged, and also TextPresentation
 * where that label reads the changed field, so the text controls in this document that subscribe
 * to a format redraw whenever it is edited. The core ToString(double, double, string) picks one
 * path: an explicit stringFormat overrides everything, otherwise RoundWay chooses fixed decimals,
 * significant digits, or NumericExtension's error-driven rounding. FromString builds a format from
 * a short code string.
 */
using System.Collections.Generic;
using System.Text;

namespace Welnovel.Controls.Common
{
  using System;
  using System.Globalization;
  using System.Linq;
  using System.ComponentModel;

  public class DigitFormat : INotifyPropertyChanged
  {
    /// <summary>
    /// Three places unless set; a negative count means values are not rounded (see NoRound).
    /// </summary>
    private int _decimalPlaces = 3;
    public const char PlusMinusCh = '±';
    private RoundWayType _roundWay = RoundWayType.DigitsAfterComma;
    private static DigitFormat _reportFunctionFormat;
    public static readonly string PlusMinus = " ± ";
    /// <summary>
    /// Caches the exponential pattern per DecimalPlaces; it is static, so every instance shares and
    /// fills the same table.
    /// </summary>
    private static readonly Dictionary<int, string> EFormatDictionary = new Dictionary<int, string>();
    public object Tag { get; set; }

    /// <summary>
    /// A new instance on every read, so callers may change it freely; DecimalPlaces -1 makes values
    /// print unrounded.
    /// </summary>
    public static DigitFormat DefaultFormat
    {
      get
      {
        return new DigitFormat
                 {
                   DecimalPlaces = -1,
                   UseENotation = false,
                   RoundWay = RoundWayType.DigitsAfterComma,
                   ShowError = true
                 };
      }
    }

    /// <summary>
    /// Created on first read and then cached, so every caller gets the same instance and changing
    /// it changes it for all of them.
    /// </summary>
    public static DigitFormat ReportFunctionFormat
    {
      get
      {
        return _reportFunctionFormat ??
               (_reportFunctionFormat = new DigitFormat
                                          {
                                            DecimalPlaces = 3,
                                            UseENotation = true,
                                            RoundWay = RoundWayType.DigitsAfterComma,
                                            ShowError = false
                                          });
      }
    }

    public static DigitFormat GetBaseColumnFormat()
    {
      return new DigitFormat
               {
                 DecimalPlaces = 3,
                 UseENotation = false,
                 RoundWay = RoundWayType.DigitsAfterComma,
                 ShowError = true
               };
    }

    private bool _fixedFormat;

    public bool FixedFormat
    {
      get
      {
        return _fixedFormat;
      }
      set
      {
        _fixedFormat = value;
        OnPropertyChanged("FixedFormat");
      }
    }

    /// <summary>
    /// Short label of the settings, e.g. DecimalPlaces 3 with UseENotation gives "0,(3)e" for
    /// DigitsAfterComma, "(3)e" for SignDigits, and "∆e" for ErrorRound whatever the count.
    /// </summary>
    public string TextPresentation
    {
      get
      {
        string stringPresentation = "(" + DecimalPlaces + ")" + (UseENotation ? "e" : "");
        switch (RoundWay)
        {
          case RoundWayType.DigitsAfterComma:
            return "0," + stringPresentation;
          case RoundWayType.SignDigits:
            return stringPresentation;
          case RoundWayType.ErrorRound:
            return "∆e";
          default:
            return stringPresentation;
        }
      }
    }

    public int DecimalPlaces
    {
      get { return _decimalPlaces; }
      set
      {
        // Returning early on an unchanged value spares every listening control a redraw; the other
        // setters notify even when the value is the same.
        if (value == _decimalPlaces)
        {
          return;
        }

        _decimalPlaces = value;
        OnPropertyChanged("DecimalPlaces");
        // TextPresentation and NoRound are computed from this field, so they are announced as
        // well.
        OnPropertyChanged("TextPresentation");
        OnPropertyChanged("NoRound");
      }
    }

    public bool NoRound
    {
      get { return _decimalPlaces < 0; }
      // Turning NoRound off resets the count to 3 rather than restoring any earlier value.
      set { DecimalPlaces = value ? -1 : 3; }
    }


    private bool _useENotation;

    public bool UseENotation
    {
      get { return _useENotation; }
      set
      {
        _useENotation = value;
        OnPropertyChanged("UseENotation");
        OnPropertyChanged("TextPresentation");
      }
    }

    /// <summary>
    /// Returns the same instance so the call can be chained, e.g.
    /// GetBaseColumnFormat().SetDecimalPlaces(2).
    /// </summary>
    public DigitFormat SetDecimalPlaces(int places)
    {
      this.DecimalPlaces = places;
      return this;
    }

    public RoundWayType RoundWay
    {
      get { return _roundWay; }
      set
      {
        _roundWay = value;
        OnPropertyChanged("RoundWay");
        OnPropertyChanged("TextPresentation");
      }
    }

    public bool HaveErrorRoundWay { get; set; }

    private bool _showError;

    public bool ShowError
    {
      get { return _showError; }
      set
      {
        _showError = value;
        OnPropertyChanged("ShowError");
      }
    }

    private bool _useValeraRound;

    public bool UseValeraRound
    {
      get { return _useValeraRound; }
      set
      {
        _useValeraRound = value;
        OnPropertyChanged("UseValeraRound");
        OnPropertyChanged("TextPresentation");
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    /// <summary>
    /// Doubles go through the numeric formatter; any other value uses its own ToString, and one
    /// that Utils.IsNull reports gives empty text.
    /// </summary>
    public string ToString(object value, string stringFormat)
    {
      if (value is double)
      {
        return ToString((double)value, stringFormat);
      }

      return !Utils.IsNull(value) ? value.ToString() : string.Empty;
    }

    public string ToString(double value, double error, string stringFormat)
    {
      string eFormat = "F";
      string result = string.Empty;

      // The sign is dropped so a negative error still passes the error > 0 checks and prints after
      // the ±.
      error = Math.Abs(error);

      if (UseENotation)
      {
        // Builds the exponential pattern once per count: DecimalPlaces 0 gives "0e+00", 2 gives
        // "0.00e+00", and a negative count the standard "e" format.
        if (!EFormatDictionary.ContainsKey(DecimalPlaces))
        {
          eFormat = "e";
          if (DecimalPlaces == 0)
          {
            eFormat = "0e+00";
          }
          else if (DecimalPlaces > 0)
          {
            eFormat = "0." + new string('0', DecimalPlaces) + "e+00";
          }

          EFormatDictionary.Add(DecimalPlaces, eFormat);
        }
        else
        {
          eFormat = EFormatDictionary[DecimalPlaces];
        }
      }
      else
      {
        // Fixed-point pattern, e.g. "F3" for three decimals.
        eFormat += DecimalPlaces.ToString(CultureInfo.InvariantCulture);
      }

      // An explicit format string bypasses RoundWay and ShowError: the error is appended whenever
      // it is above zero.
      if (!string.IsNullOrEmpty(stringFormat))
      {
        result += Utils.ToStringEx(value, stringFormat, NumberFormatInfo.InvariantInfo);
        if (error > 0)
        {
          result += PlusMinus + Utils.ToStringEx(error, stringFormat, NumberFormatInfo.InvariantInfo);
        }
      }
      else
      {
        switch (RoundWay)
        {
          case RoundWayType.DigitsAfterComma:
            // Example: 1.23456 with error 0.01, DecimalPlaces 3 and no E notation prints "1.235 ±
            // 0.010"; a negative count skips the pattern and uses the plain conversion.
            result += DecimalPlaces < 0 ? Utils.ToStringEx(value) : Utils.ToStringEx(value, eFormat, NumberFormatInfo.InvariantInfo);
            if (error > 0 && ShowError)
            {
              result += PlusMinus + (DecimalPlaces < 0 ? Utils.ToStringEx(error) : Utils.ToStringEx(error, eFormat, NumberFormatInfo.InvariantInfo));
            }
            break;
          case RoundWayType.SignDigits:
            // Here DecimalPlaces is passed on as a digit count together with UseENotation, instead
            // of the pattern built above.
            result += DecimalPlaces < 0 ? Utils.ToStringEx(value) : Utils.ToStringEx(value, DecimalPlaces, NumberFormatInfo.InvariantInfo, UseENotation);
            if (error > 0 && ShowError)
            {
              result += PlusMinus + (DecimalPlaces < 0 ? Utils.ToStringEx(error) : Utils.ToStringEx(error, DecimalPlaces, NumberFormatInfo.InvariantInfo, UseENotation));
            }
            break;
          case RoundWayType.ErrorRound:
            // Ignores DecimalPlaces, UseENotation and ShowError: the error is rounded to two
            // significant digits and the value to the same decimal place, e.g. 12.3456 with 0.0123
            // gives "12.346 ± 0.012".
            result = NumericExtension.ToString(value, error, 2, CultureInfo.InvariantCulture);
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// A null value prints as empty text, so no error is shown either.
    /// </summary>
    public string ToString(double? value, double error, string stringFormat)
    {
      if (Utils.IsNull(value))
      {
        return string.Empty;
      }

      return ToString(value.Value, error, stringFormat);
    }

    public string ToString(double? value, string stringFormat)
    {
      return ToString(value, 0, stringFormat);
    }

    public string ToString(double value, string stringFormat)
    {
      return ToString(value, 0, stringFormat);
    }

    public string ToString(double value)
    {
      return ToString(value, 0, null);
    }

    public string ToString(double value, double error)
    {
      return ToString(value, error, null);
    }

    #region FormatStringConversion

    /// <summary>
    /// Keeps only minus signs, digits, dots and commas; null or empty input is returned as it came.
    /// </summary>
    private static string GetDigitString(string value)
    {
      StringBuilder result = new StringBuilder();
      if (string.IsNullOrEmpty(value))
      {
        return value;
      }

      foreach (char ch in value)
      {
        if ("-0123456789.,".Contains(ch))
        {
          result.Append(ch);
        }
      }

      return result.ToString();
    }

    /// <summary>
    /// Reads a format code: the characters kept by GetDigitString give the count, 'e' turns on
    /// exponential notation, 'E' selects ErrorRound ahead of 'q' or 'Q' for SignDigits, and 's'
    /// shows the error. Example: "4es" gives 4 places, exponential, error shown, DigitsAfterComma.
    /// </summary>
    public static DigitFormat FromString(string stringFormat)
    {
      DigitFormat result = new DigitFormat();
      result.RoundWay = RoundWayType.DigitsAfterComma;

      // Null or empty yields the defaults: 3 places, no exponent, error hidden.
      if (string.IsNullOrEmpty(stringFormat))
      {
        return result;
      }

      try
      {
        result.DecimalPlaces = Int32.Parse(GetDigitString(stringFormat));
      }
      catch (Exception)
      {
        // Kept text that is not a plain integer, including nothing at all as for "q", falls back
        // to 3.
        result.DecimalPlaces = 3;
      }

      result.UseENotation = stringFormat.Contains('e');

      if (stringFormat.Contains('E'))
      {
        result.RoundWay = RoundWayType.ErrorRound;
      }
      else if (stringFormat.Contains('q') || stringFormat.Contains('Q'))
      {
        result.RoundWay = RoundWayType.SignDigits;
      }

      result.ShowError = stringFormat.Contains('s');

      return result;
    }
    #endregion
  }
}
