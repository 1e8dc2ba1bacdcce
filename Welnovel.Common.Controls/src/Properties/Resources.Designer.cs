namespace Welnovel.Controls.Common.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Controls.Common.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Да.
        /// </summary>
        public static string BoolComboBox_SetupConverterValues_Да {
            get {
                return ResourceManager.GetString("BoolComboBox_SetupConverterValues_Да", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет.
        /// </summary>
        public static string BoolComboBox_SetupConverterValues_Нет {
            get {
                return ResourceManager.GetString("BoolComboBox_SetupConverterValues_Нет", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пустое значение.
        /// </summary>
        public static string DoubleQTextBlock_NullValueTextProperty {
            get {
                return ResourceManager.GetString("DoubleQTextBlock_NullValueTextProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидаемый &apos;&lt;&apos;.
        /// </summary>
        public static string OPN_ClosedUnopenedScob {
            get {
                return ResourceManager.GetString("OPN_ClosedUnopenedScob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидалось &apos;)&apos;.
        /// </summary>
        public static string OPN_CloseScob {
            get {
                return ResourceManager.GetString("OPN_CloseScob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидалось только одно число в качестве параметра.
        /// </summary>
        public static string OPN_CommaInConst {
            get {
                return ResourceManager.GetString("OPN_CommaInConst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка: пустые скобки.
        /// </summary>
        public static string OPN_EmptyScob {
            get {
                return ResourceManager.GetString("OPN_EmptyScob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выражение не должно быть пустым.
        /// </summary>
        public static string OPN_ExpressionEmpty {
            get {
                return ResourceManager.GetString("OPN_ExpressionEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оператор стоит в неправильном месте.
        /// </summary>
        public static string OPN_ExtraOperator {
            get {
                return ResourceManager.GetString("OPN_ExtraOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В конце выражения лишний оператор.
        /// </summary>
        public static string OPN_ExtraOperatorInEnd {
            get {
                return ResourceManager.GetString("OPN_ExtraOperatorInEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидались лексемы, а получено: &apos;{0}&apos;.
        /// </summary>
        public static string OPN_Missed {
            get {
                return ResourceManager.GetString("OPN_Missed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После числа отсутствует оператор.
        /// </summary>
        public static string OPN_MissedNumberOperator {
            get {
                return ResourceManager.GetString("OPN_MissedNumberOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Между &apos;(&apos; и &apos;)&apos; не указан параметр.
        /// </summary>
        public static string OPN_MissedOperatorFuncScob {
            get {
                return ResourceManager.GetString("OPN_MissedOperatorFuncScob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Две матем. операции подряд после числа.
        /// </summary>
        public static string OPN_MissedOperatorNumberScob {
            get {
                return ResourceManager.GetString("OPN_MissedOperatorNumberScob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После скобки отсутствует оператор.
        /// </summary>
        public static string OPN_MissedScobOperator {
            get {
                return ResourceManager.GetString("OPN_MissedScobOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидалось &apos;(&apos;.
        /// </summary>
        public static string OPN_OpenScob {
            get {
                return ResourceManager.GetString("OPN_OpenScob", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидался оператор.
        /// </summary>
        public static string OPN_OperatorMissed {
            get {
                return ResourceManager.GetString("OPN_OperatorMissed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Функции не могут содержать такие символы, как &apos;,-+^*/=&apos;.
        /// </summary>
        public static string OPN_OrFuncionWrong {
            get {
                return ResourceManager.GetString("OPN_OrFuncionWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Два оператора подряд.
        /// </summary>
        public static string OPN_TwoOperator {
            get {
                return ResourceManager.GetString("OPN_TwoOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Десятичный разделитель не может встречаться в числе более двух раз.
        /// </summary>
        public static string OPN_TwoOrMoreCommaNumber {
            get {
                return ResourceManager.GetString("OPN_TwoOrMoreCommaNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестный символ.
        /// </summary>
        public static string OPN_UnknownSymbol {
            get {
                return ResourceManager.GetString("OPN_UnknownSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Первый оператор &apos;{0}&apos; может быть следствием ошибки.
        /// </summary>
        public static string OPN_WrongFisrtOperator {
            get {
                return ResourceManager.GetString("OPN_WrongFisrtOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Число знаков после запятой.
        /// </summary>
        public static string RoundWayType_DigitsAfterComma {
            get {
                return ResourceManager.GetString("RoundWayType_DigitsAfterComma", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Числа считаются округленными до {0}п.
        /// </summary>
        public static string RoundWayType_ErrorRound {
            get {
                return ResourceManager.GetString("RoundWayType_ErrorRound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество значащих цифр.
        /// </summary>
        public static string RoundWayType_SignDigits {
            get {
                return ResourceManager.GetString("RoundWayType_SignDigits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка: {0} .
        /// </summary>
        public static string WindowError_AddError_Ошибка__0_ {
            get {
                return ResourceManager.GetString("WindowError_AddError_Ошибка__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАНИЕ ! В приложении произошла критическая ошибка. 
        ///Для дальнейшей работы приложения рекомендуется его перезапустить.
        /// </summary>
        public static string WindowError_ВНИМАНИЕ__В_приложении_произошла_ошибка {
            get {
                return ResourceManager.GetString("WindowError_ВНИМАНИЕ__В_приложении_произошла_ошибка", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыть приложение.
        /// </summary>
        public static string WindowError_Закрыть_приложение {
            get {
                return ResourceManager.GetString("WindowError_Закрыть_приложение", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить отчет.
        /// </summary>
        public static string WindowError_Отправить_разработчику {
            get {
                return ResourceManager.GetString("WindowError_Отправить_разработчику", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка.
        /// </summary>
        public static string WindowError_Ошибка {
            get {
                return ResourceManager.GetString("WindowError_Ошибка", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Продолжить.
        /// </summary>
        public static string WindowError_Продолжить {
            get {
                return ResourceManager.GetString("WindowError_Продолжить", resourceCulture);
            }
        }
    }
}
