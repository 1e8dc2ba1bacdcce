/*
 * Sets the culture for the current thread and for WPF bindings. Outside design mode, SetupLanguage
 * picks a culture from two flags, a culture name or the registry, and then calls SetCulture.
 * SetCulture builds a culture with '.' decimals and space grouping and assigns it to the thread.
 * It also writes it into the matching XmlLanguage and makes that language the default
 * FrameworkElement.Language. SetupThreadCulture copies the stored culture onto other threads, so
 * SetCulture must have run before it is called.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Win32;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    public static class LanguageUI
    {

        #region Функции установки языков

        // Это - коды языков
        public const String Rus = "ru-RU";
        public const String Eng = "en-US";
        public const String Chn = "zh";

        /// <summary>
        /// Last culture applied by SetCulture, and null until then; SetupThreadCulture assigns it
        /// as it is, and the thread culture setters reject null.
        /// </summary>
        private static CultureInfo _cultureInfo;

        // Задаёт значение непубличного поля любого объекта
        private static void SetField(object instance, String field, object value)
        {
            // Searches only the instance non-public fields of the runtime type, by exact name; if
            // no such field is found the call does nothing.
            FieldInfo fi = instance.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.SetField | BindingFlags.ExactBinding);
            if (fi == null) return;
            fi.SetValue(instance, value);
        }

        //********* Основная функция установки языка.
        //********* Она совершает угон параметров языка в библиотеке WPF (для Binding)
        private static void SetCulture(CultureInfo culture = null)
        {

            if (culture == null) culture = Thread.CurrentThread.CurrentCulture;
            // Rebuilding from the LCID gives a new, writable CultureInfo, because cultures from
            // GetCultureInfo are read-only and their NumberFormat cannot be replaced.
            culture = new CultureInfo(culture.LCID); // "ru-RU"
            // Replaces the whole number format: only the two separators are set and every other
            // number setting keeps NumberFormatInfo's invariant defaults, so 1234567.5 with format
            // N1 becomes "1 234 567.5".
            culture.NumberFormat = new NumberFormatInfo { NumberDecimalSeparator = ".", NumberGroupSeparator = " " };

            // One instance serves both as the UI culture for resource lookup and as the formatting
            // culture.
            Thread.CurrentThread.CurrentUICulture =
            Thread.CurrentThread.CurrentCulture = culture;

            // XmlLanguage holds its own cached cultures for this name; overwriting the three
            // private fields makes bindings format with the custom separators rather than the
            // stock culture.
            var language = XmlLanguage.GetLanguage(culture.Name);
            SetField(language, "_specificCulture", culture);
            SetField(language, "_equivalentCulture", culture);
            SetField(language, "_compatibleCulture", culture);

            _cultureInfo = culture;

            // Sets the default Language of FrameworkElement and all derived elements, so elements
            // that set no language of their own use this one.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                        new FrameworkPropertyMetadata(language));

        }

        //******** Установка языка для текущего потока
        public static void SetupThreadCulture()
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = _cultureInfo;
        }
		
		/// <summary>
		/// Captured from CultureInfo.CurrentUICulture before anything is changed, so the culture
		/// the process started with is still available afterwards.
		/// </summary>
		public static CultureInfo SystemCultureInfo { get; set; }

		public static void SetupLanguage(bool rus, bool eng)
		{
			SystemCultureInfo = CultureInfo.CurrentUICulture;

			// Russian wins when both flags are set; with neither flag, RegLang sends the call to
			// the registry lookup.
			if (rus)
				SetupLanguage(Rus);
			else
				if (eng)
					SetupLanguage(Eng);
				else
					SetupLanguage(RegLang);
		}

	    /// <summary>
	    /// Marker name that SetupLanguage(string) treats as "read the registry" instead of a
	    /// culture name; the literal compared there has the same value.
	    /// </summary>
	    public const String RegLang = "Locale from registry";

		//******** Установка языка из реестра пользователя. Если возмозен вылет то возвращаем false
		public static bool SetupRegLanguage()
		{
            try
            {
                // Reads the machine-wide Language value. "rus", "eng" and "chn" map to ru-RU,
                // en-US and zh; any other value, including the "Unknown" default, falls through to
                // false.
                var lang = External.GetSafeRegistryValue(Registry.LocalMachine, "SOFTWARE\\Welnovel\\Panels", "Language", "Unknown");
                if (lang == "rus")
                {
                    StaticLog.Log("Info", "Установка русского языка по ключу в реестре");
                    SetCulture(CultureInfo.GetCultureInfo(Rus));
                    return true;
                }
                else if (lang == "eng")
                {
                    StaticLog.Log("Info", "Установка английского языка по ключу в реестре");
                    SetCulture(CultureInfo.GetCultureInfo(Eng));
                    return true;
                }
                else if (lang == "chn")
                {
                    StaticLog.Log("Info", "Установка китайского языка по ключу в реестре");
                    SetCulture(CultureInfo.GetCultureInfo(Chn));
                    return true;
                }
                
            }
            catch (Exception ex)
            {
                // A failure is logged and reported as false, and the caller decides which culture
                // to use next.
                StaticLog.Log(ex);
            }

		    return false; //язык никакой не установили
		}

		//*** Общая функция установки языка
		public static bool SetupLanguage(string lang)
		{
			if (string.IsNullOrEmpty(lang)) return false;
			// In the XAML designer nothing is changed and the method still returns true; false
			// comes only from a null or empty name.
			bool isDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
			if (!isDesignMode)
			{
				try
				{
					if (lang == "Locale from registry")
					{
						// When the registry gives no usable value, SetCulture(null) reapplies the
						// current thread culture with the custom separators.
						if (!SetupRegLanguage())
							SetCulture(null);
						  // Оставляем язык, установленный наследованием по умолчанию
					}
					else
						SetCulture(CultureInfo.GetCultureInfo(lang));

				}
				catch (Exception ex) // Если возникает ошибка - опять ставим язык наследования
				{
                    StaticLog.Log(ex);
					// An unknown culture name makes GetCultureInfo throw CultureNotFoundException;
					// this branch then applies the current thread culture, as in the registry
					// case.
					SetCulture(null);
				}
			}

			return true;
		}

		#endregion 
	}
}
