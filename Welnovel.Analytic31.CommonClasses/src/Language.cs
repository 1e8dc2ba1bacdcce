/*
 * Chooses the process language from explicit flags, a culture name or a registry key, then applies
 * it to the current thread. The culture is always rebuilt with a fixed number format. It is kept
 * in a static field so that SetupThreadCulture can apply the same culture to other threads later.
 * Failures are logged and fall back to the thread's existing culture.
 */
using System;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;

namespace Welnovel.Analytic31.CommonClasses
{
	public static class Language
	{
		private static LanguageHelper _helper;

		public const string Rus = "ru-RU";
		public const string Eng = "en-US";
		public const string Chn = "zh";
		public const string RegLang = "Locale from registry";

		public static LanguageHelper Helper
		{
			// Created on first access, so IsRus reflects the culture that is current at that
			// moment.
			get { return _helper ?? (_helper = new LanguageHelper()); }
		}

		private static void SetCulture(CultureInfo culture = null)
		{
			if (culture == null)
			{
				culture = Thread.CurrentThread.CurrentCulture;
			}

			// The culture is rebuilt from its LCID with a new NumberFormatInfo, so numbers use a
			// point as the decimal separator and a space as the group separator whichever language
			// is chosen.
			culture = new CultureInfo(culture.LCID)
			{
				NumberFormat = new NumberFormatInfo
				{
					NumberDecimalSeparator = ".",
					NumberGroupSeparator = " ",
				}
			};

			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = culture;
			// Stored so that SetupThreadCulture and TwoLetterISOLanguageName work with the culture
			// last applied.
			_cultureInfo = culture;
		}

		private static CultureInfo _cultureInfo;

		public static string TwoLetterISOLanguageName
		{
			get
			{
				if (_cultureInfo != null)
				{
					return _cultureInfo.TwoLetterISOLanguageName;
				}
				// Returns an empty string until some culture has been set.
				return "";
			}
		}

		/// <summary>
		/// Call this only after a language has been set up, because _cultureInfo stays null until
		/// then.
		/// </summary>
		public static void SetupThreadCulture()
		{
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = _cultureInfo;
		}

		public static CultureInfo SystemCultureInfo { get; set; }

		public static void SetupLanguage(bool rus, bool eng)
		{
			// Records the UI culture before SetupLanguage changes it.
			SystemCultureInfo = CultureInfo.CurrentUICulture;
			if (rus)
			{
				SetupLanguage(Rus);
			}
			else if (eng)
			{
				SetupLanguage(Eng);
			}
			else
			{
				SetupLanguage(RegLang);
			}
		}

		public static bool SetupRegLanguage()
		{
			try
			{
				// A missing value reads as "Unknown", and any value other than rus, eng or chn
				// makes the method return false.
				var value = External.GetSafeRegistryValue(Registry.LocalMachine, "SOFTWARE\\Welnovel\\Panels", "Language", "Unknown");

				if (value == "rus")
				{
					StaticLog.Log(LogEventArgs.Info, "Установка русского языка по ключу в реестре");
					SetCulture(CultureInfo.GetCultureInfo(Rus));
					return true;
				}
				if (value == "eng")
				{
					StaticLog.Log(LogEventArgs.Info, "Установка английского языка по ключу в реестре");
					SetCulture(CultureInfo.GetCultureInfo(Eng));
					return true;
				}
				if (value == "chn")
				{
					StaticLog.Log(LogEventArgs.Info, "Установка китайского языка по ключу в реестре");
					SetCulture(CultureInfo.GetCultureInfo(Chn));
					return true;
				}
			}
			catch (Exception e)
			{
				StaticLog.Log(e, false);
			}
			return false;
		}

		public static bool SetupLanguage(string lang)
		{
			// A null or empty name returns false and leaves the culture unchanged; every other
			// path returns true, even when it falls back.
			if (string.IsNullOrEmpty(lang))
			{
				return false;
			}

			try
			{
				if (lang == RegLang)
				{
					if (!SetupRegLanguage())
					{
						// Falls back to the thread's current culture, which is reapplied with the
						// fixed number format.
						SetCulture();
					}
				}
				else
				{
					SetCulture(CultureInfo.GetCultureInfo(lang));
				}
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
				SetCulture();

			}
			return true;
		}

		public static bool IsWrongName(string name)
		{
			return string.IsNullOrEmpty(name) || name == "-";
		}
	}

	public class LanguageHelper
	{
		public LanguageHelper()
		{
			// The mask keeps the primary language ID, so every Russian locale matches; for example
			// ru-RU is 0x0419, and 0x0419 & 0x3FF = 0x19.
			IsRus = (Thread.CurrentThread.CurrentCulture.LCID & 0x3FF) == 0x19; // Russian
		}

		public bool IsRus { get; set; }
	}
}
