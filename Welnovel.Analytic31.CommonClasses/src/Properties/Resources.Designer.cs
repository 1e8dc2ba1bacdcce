namespace Welnovel.Analytic31.CommonClasses.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените ваш файл ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welnovel.Analytic31.CommonClasses.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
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

        public static string ActionEndAnalyse_ExecuteCalculation {
            get {
                return ResourceManager.GetString("ActionEndAnalyse_ExecuteCalculation", resourceCulture);
            }
        }
        
        public static string ActionEndAnalyse_ExecuteReport {
            get {
                return ResourceManager.GetString("ActionEndAnalyse_ExecuteReport", resourceCulture);
            }
        }
        
        public static string ActionEndAnalyse_None {
            get {
                return ResourceManager.GetString("ActionEndAnalyse_None", resourceCulture);
            }
        }
        
        public static string ChromatogramJournal_ChromatogramJournal_Вершина_пика__мин_ {
            get {
                return ResourceManager.GetString("ChromatogramJournal_ChromatogramJournal_Вершина_пика__мин_", resourceCulture);
            }
        }
        
        public static string ChromatogramJournal_ChromatogramJournal_Вершина_пика__отклик_ {
            get {
                return ResourceManager.GetString("ChromatogramJournal_ChromatogramJournal_Вершина_пика__отклик_", resourceCulture);
            }
        }
        
        public static string ChromatogramJournal_ChromatogramJournal_Конец_пика__мин_ {
            get {
                return ResourceManager.GetString("ChromatogramJournal_ChromatogramJournal_Конец_пика__мин_", resourceCulture);
            }
        }
        
        public static string ChromatogramJournal_ChromatogramJournal_Конец_пика__отклик_ {
            get {
                return ResourceManager.GetString("ChromatogramJournal_ChromatogramJournal_Конец_пика__отклик_", resourceCulture);
            }
        }
        
        public static string ChromatogramJournal_ChromatogramJournal_Начало_пика__мин_ {
            get {
                return ResourceManager.GetString("ChromatogramJournal_ChromatogramJournal_Начало_пика__мин_", resourceCulture);
            }
        }
        
        public static string ChromatogramJournal_ChromatogramJournal_Начало_пика__отклик_ {
            get {
                return ResourceManager.GetString("ChromatogramJournal_ChromatogramJournal_Начало_пика__отклик_", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Cреднеквадратическое_отклонение {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Cреднеквадратическое_отклонение", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Ассиметрия {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Ассиметрия", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_База {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_База", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Вершина {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Вершина", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Время {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Время", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Время_конца {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Время_конца", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Время_начала {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Время_начала", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Высота {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Высота", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Высота__ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Высота__", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_точность {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_точность", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_точность__ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_точность__", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_функция {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_функция", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочные_уровни {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочные_уровни", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочный_уровень {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочный_уровень", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Группа {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Группа", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Давление_окружающей_среды {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Давление_окружающей_среды", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Давление_окружающей_среды__пользовательское_ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Давление_окружающей_среды__пользовательское_", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Данные {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Данные", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Длительность {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Длительность", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Добавка_ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Добавка_", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Допуск {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Допуск", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Дрейф_А_ч {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Дрейф_А_ч", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Дрейф_В_ч {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Дрейф_В_ч", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Единицы_измерения {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Единицы_измерения", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Заданная_концентрация {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Заданная_концентрация", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Значение {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Значение", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_заданной_концентрации {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_заданной_концентрации", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_концентрации {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_концентрации", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_объёма {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_объёма", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_преконцентрации {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_преконцентрации", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Идентификация_пиков {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Идентификация_пиков", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Имя_хроматограммы {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Имя_хроматограммы", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Индекс {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Индекс", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Интегрирование {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Интегрирование", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Интенсивность {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Интенсивность", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Каналы {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Каналы", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Ключ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Ключ", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Кол_во_МСД_масс {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Кол_во_МСД_масс", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Кол_во_усреднённых_параметров {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Кол_во_усреднённых_параметров", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Компоненты {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Компоненты", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Конец {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Конец", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Коэффициент_детерминации {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Коэффициент_детерминации", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Коэффициенты {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Коэффициенты", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Кэш {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Кэш", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Логарифмическая_ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Логарифмическая_", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Максимальное_значение {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Максимальное_значение", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Масса {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Масса", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Мёртвое_время {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Мёртвое_время", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальная_высота {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальная_высота", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальная_площадь {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальная_площадь", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальная_ширина {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальная_ширина", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальное_значение {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальное_значение", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Множитель {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Множитель", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_МСД_идентификация {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_МСД_идентификация", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Наездник {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Наездник", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Название {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Название", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Настройки_расчёта_пиков {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Настройки_расчёта_пиков", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Начало {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Начало", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Номер {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Номер", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Образец {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Образец", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Общее_число_градуировочных_уровней {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Общее_число_градуировочных_уровней", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Объём {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Объём", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Остаточное_среднеквадратическое_отклонение {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Остаточное_среднеквадратическое_отклонение", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Отклик {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Отклик", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Относительное_среднеквадратическое_отклонение {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Относительное_среднеквадратическое_отклонение", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Плато {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Плато", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Площадь {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Площадь", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Площадь__ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Площадь__", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность_объёма {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность_объёма", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность_преконцентрации {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность_преконцентрации", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Пользовательские_данные {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Пользовательские_данные", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Пользовательские_поля {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Пользовательские_поля", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Пользовательские_числа {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Пользовательские_числа", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Поля_концентрации {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Поля_концентрации", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Порог {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Порог", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Порядковый_номер {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Порядковый_номер", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Преконцентрация {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Преконцентрация", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Проходит_через_0_ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Проходит_через_0_", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Процент {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Процент", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Процессы {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Процессы", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Разведение {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Разведение", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Размах_концентрации {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Размах_концентрации", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Размах_концентрации__ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Размах_концентрации__", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Разрешение {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Разрешение", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Расчёт {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Расчёт", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Расчёт__ср__ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Расчёт__ср__", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Результат_формулы {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Результат_формулы", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Сдвиг_ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Сдвиг_", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Сигнал_шум {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Сигнал_шум", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Среднее_градуировочное_количество {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Среднее_градуировочное_количество", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Средние_ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Средние_", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Статистика {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Статистика", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Степень_свободы {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Степень_свободы", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Тарелки {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Тарелки", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Тарелки_на_метр {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Тарелки_на_метр", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Температура_окружающей_среды {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Температура_окружающей_среды", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Температура_окружающей_среды__пользовательское_ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Температура_окружающей_среды__пользовательское_", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Точки {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Точки", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Точность {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Точность", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Точность__ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Точность__", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Удерживание {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Удерживание", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Фактор_удерживания {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Фактор_удерживания", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Хроматограмма {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Хроматограмма", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Частота {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Частота", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Число__0_ {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Число__0_", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Число_нормализации {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Число_нормализации", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Число_степеней_свободы {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Число_степеней_свободы", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Ширина {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Ширина", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Ширина_1 {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Ширина_1", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Ширина_2 {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Ширина_2", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Шум_А {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Шум_А", resourceCulture);
            }
        }
        
        public static string ChromatogramPathTranslate_ChromatogramPathTranslate_Шум_В {
            get {
                return ResourceManager.GetString("ChromatogramPathTranslate_ChromatogramPathTranslate_Шум_В", resourceCulture);
            }
        }
        
        public static string CollectionFunction_Avg {
            get {
                return ResourceManager.GetString("CollectionFunction_Avg", resourceCulture);
            }
        }
        
        public static string CollectionFunction_Max {
            get {
                return ResourceManager.GetString("CollectionFunction_Max", resourceCulture);
            }
        }
        
        public static string CollectionFunction_Min {
            get {
                return ResourceManager.GetString("CollectionFunction_Min", resourceCulture);
            }
        }
        
        public static string CollectionFunction_Sum {
            get {
                return ResourceManager.GetString("CollectionFunction_Sum", resourceCulture);
            }
        }
        
        public static string ConditionCompareType_Eq {
            get {
                return ResourceManager.GetString("ConditionCompareType_Eq", resourceCulture);
            }
        }
        
        public static string ConditionCompareType_Larger {
            get {
                return ResourceManager.GetString("ConditionCompareType_Larger", resourceCulture);
            }
        }
        
        public static string ConditionCompareType_LargerOrEq {
            get {
                return ResourceManager.GetString("ConditionCompareType_LargerOrEq", resourceCulture);
            }
        }
        
        public static string ConditionCompareType_Less {
            get {
                return ResourceManager.GetString("ConditionCompareType_Less", resourceCulture);
            }
        }
        
        public static string ConditionCompareType_LessOrEq {
            get {
                return ResourceManager.GetString("ConditionCompareType_LessOrEq", resourceCulture);
            }
        }
        
        public static string ConditionCompareType_NotEq {
            get {
                return ResourceManager.GetString("ConditionCompareType_NotEq", resourceCulture);
            }
        }
        
        public static string ConditionLogic_And {
            get {
                return ResourceManager.GetString("ConditionLogic_And", resourceCulture);
            }
        }
        
        public static string ConditionLogic_Or {
            get {
                return ResourceManager.GetString("ConditionLogic_Or", resourceCulture);
            }
        }
        
        public static string ConditionLogic_Xor {
            get {
                return ResourceManager.GetString("ConditionLogic_Xor", resourceCulture);
            }
        }
        
        public static string ConditionValueType_Bool {
            get {
                return ResourceManager.GetString("ConditionValueType_Bool", resourceCulture);
            }
        }
        
        public static string ConditionValueType_Digit {
            get {
                return ResourceManager.GetString("ConditionValueType_Digit", resourceCulture);
            }
        }
        
        public static string ConditionValueType_Reference {
            get {
                return ResourceManager.GetString("ConditionValueType_Reference", resourceCulture);
            }
        }
        
        public static string ConditionValueType_String {
            get {
                return ResourceManager.GetString("ConditionValueType_String", resourceCulture);
            }
        }
        
        public static string ConnectionBase_CreateCommands_Метод_в_прибор {
            get {
                return ResourceManager.GetString("ConnectionBase_CreateCommands_Метод_в_прибор", resourceCulture);
            }
        }
        
        public static string ConnectionBase_CreateCommands_Остановить_сбор_данных {
            get {
                return ResourceManager.GetString("ConnectionBase_CreateCommands_Остановить_сбор_данных", resourceCulture);
            }
        }
        
        public static string ConnectionBase_CreateCommands_Панель__управления {
            get {
                return ResourceManager.GetString("ConnectionBase_CreateCommands_Панель__управления", resourceCulture);
            }
        }
        
        public static string ConnectionBase_CreateCommands_Передать_экспертные_параметры_в_прибор {
            get {
                return ResourceManager.GetString("ConnectionBase_CreateCommands_Передать_экспертные_параметры_в_прибор", resourceCulture);
            }
        }
        
        public static string ConnectionBase_CreateCommands_Показать_панель_управления {
            get {
                return ResourceManager.GetString("ConnectionBase_CreateCommands_Показать_панель_управления", resourceCulture);
            }
        }
        
        public static string ConnectionBase_CreateCommands_Режим_в_прибор {
            get {
                return ResourceManager.GetString("ConnectionBase_CreateCommands_Режим_в_прибор", resourceCulture);
            }
        }
        
        public static string ConnectionBase_CreateCommands_Сбор_данных {
            get {
                return ResourceManager.GetString("ConnectionBase_CreateCommands_Сбор_данных", resourceCulture);
            }
        }
        
        public static string ConnectionBase_CreateCommands_Старт_анализа {
            get {
                return ResourceManager.GetString("ConnectionBase_CreateCommands_Старт_анализа", resourceCulture);
            }
        }
        
        public static string ConnectionBase_CreateCommands_Стоп_анализа {
            get {
                return ResourceManager.GetString("ConnectionBase_CreateCommands_Стоп_анализа", resourceCulture);
            }
        }
        
        public static string ConnectionBase_TransferModeToPanel_В_прибор_будет_передан_режим__а_Аналитик_запомнит_этот_метод_для_последующих_анализов {
            get {
                return ResourceManager.GetString("ConnectionBase_TransferModeToPanel_В_прибор_будет_передан_режим__а_Аналитик_запомнит_этот_метод_для_последующих_анализов", resourceCulture);
            }
        }
        
        public static string ConnectionBase_TransferModeToPanel_В_прибор_из_текущей_хроматограммы___0___будет_передан_режим_и_конфигурация {
            get {
                return ResourceManager.GetString("ConnectionBase_TransferModeToPanel_В_прибор_из_текущей_хроматограммы___0___будет_передан_режим_и_конфигурация", resourceCulture);
            }
        }
        
        public static string CustomProcess_Run_Использование_самописных_плагинов_при_включенном_режиме_GLP___запрещено_ {
            get {
                return ResourceManager.GetString("CustomProcess_Run_Использование_самописных_плагинов_при_включенном_режиме_GLP___запрещено_", resourceCulture);
            }
        }
        
        public static string CustomProcessInfo_Compile_Отсутсвует_базовый_класс__BaseProcess_ {
            get {
                return ResourceManager.GetString("CustomProcessInfo_Compile_Отсутсвует_базовый_класс__BaseProcess_", resourceCulture);
            }
        }
        
        public static string CustomProcessInfo_Compile_Отсутсвует_код {
            get {
                return ResourceManager.GetString("CustomProcessInfo_Compile_Отсутсвует_код", resourceCulture);
            }
        }
        
        public static string FormulaRuleType_IgnoreZero {
            get {
                return ResourceManager.GetString("FormulaRuleType_IgnoreZero", resourceCulture);
            }
        }
        
        public static string FormulaRuleType_None {
            get {
                return ResourceManager.GetString("FormulaRuleType_None", resourceCulture);
            }
        }
        
        public static string FormulaRuleType_Recalc {
            get {
                return ResourceManager.GetString("FormulaRuleType_Recalc", resourceCulture);
            }
        }
        
        public static string FormulaRuleType_WithZero {
            get {
                return ResourceManager.GetString("FormulaRuleType_WithZero", resourceCulture);
            }
        }
        
        public static string GuiUtils_Program_Аналитик_31 {
            get {
                return ResourceManager.GetString("GuiUtils_Program_Аналитик_31", resourceCulture);
            }
        }
        
        public static string InfoFields_Init_ {
            get {
                return ResourceManager.GetString("InfoFields_Init_", resourceCulture);
            }
        }
        
        public static string Journal_ChangeGrad {
            get {
                return ResourceManager.GetString("Journal_ChangeGrad", resourceCulture);
            }
        }
        
        public static string Journal_ChangeMidle {
            get {
                return ResourceManager.GetString("Journal_ChangeMidle", resourceCulture);
            }
        }
        
        public static string Journal_Channel {
            get {
                return ResourceManager.GetString("Journal_Channel", resourceCulture);
            }
        }
        
        public static string Journal_ChannelIsPeakPointsEdited {
            get {
                return ResourceManager.GetString("Journal_ChannelIsPeakPointsEdited", resourceCulture);
            }
        }
        
        public static string Journal_ChannelPeaks {
            get {
                return ResourceManager.GetString("Journal_ChannelPeaks", resourceCulture);
            }
        }
        
        public static string Journal_Chromatogram {
            get {
                return ResourceManager.GetString("Journal_Chromatogram", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramAmbientPressure {
            get {
                return ResourceManager.GetString("Journal_ChromatogramAmbientPressure", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramAmbientTemperature {
            get {
                return ResourceManager.GetString("Journal_ChromatogramAmbientTemperature", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramAnalyseDate {
            get {
                return ResourceManager.GetString("Journal_ChromatogramAnalyseDate", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramChannels {
            get {
                return ResourceManager.GetString("Journal_ChromatogramChannels", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramComment {
            get {
                return ResourceManager.GetString("Journal_ChromatogramComment", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramGraduationLevelNumber {
            get {
                return ResourceManager.GetString("Journal_ChromatogramGraduationLevelNumber", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramGraduationLevelSize {
            get {
                return ResourceManager.GetString("Journal_ChromatogramGraduationLevelSize", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramIsReject {
            get {
                return ResourceManager.GetString("Journal_ChromatogramIsReject", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramName {
            get {
                return ResourceManager.GetString("Journal_ChromatogramName", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramPurpose {
            get {
                return ResourceManager.GetString("Journal_ChromatogramPurpose", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramSampleDilution {
            get {
                return ResourceManager.GetString("Journal_ChromatogramSampleDilution", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramSampleName {
            get {
                return ResourceManager.GetString("Journal_ChromatogramSampleName", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramSampleSamplingDate {
            get {
                return ResourceManager.GetString("Journal_ChromatogramSampleSamplingDate", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramSampleSamplingPlace {
            get {
                return ResourceManager.GetString("Journal_ChromatogramSampleSamplingPlace", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramSampleVolume {
            get {
                return ResourceManager.GetString("Journal_ChromatogramSampleVolume", resourceCulture);
            }
        }
        
        public static string Journal_ChromatogramSampleVolumeDelta {
            get {
                return ResourceManager.GetString("Journal_ChromatogramSampleVolumeDelta", resourceCulture);
            }
        }
        
        public static string Journal_Column {
            get {
                return ResourceManager.GetString("Journal_Column", resourceCulture);
            }
        }
        
        public static string Journal_Component {
            get {
                return ResourceManager.GetString("Journal_Component", resourceCulture);
            }
        }
        
        public static string Journal_DoublesValue {
            get {
                return ResourceManager.GetString("Journal_DoublesValue", resourceCulture);
            }
        }
        
        public static string Journal_Event {
            get {
                return ResourceManager.GetString("Journal_Event", resourceCulture);
            }
        }
        
        public static string Journal_EventType {
            get {
                return ResourceManager.GetString("Journal_EventType", resourceCulture);
            }
        }
        
        public static string Journal_ExecuteCalc {
            get {
                return ResourceManager.GetString("Journal_ExecuteCalc", resourceCulture);
            }
        }
        
        public static string Journal_IndexPercent {
            get {
                return ResourceManager.GetString("Journal_IndexPercent", resourceCulture);
            }
        }
        
        public static string Journal_IndexValue {
            get {
                return ResourceManager.GetString("Journal_IndexValue", resourceCulture);
            }
        }
        
        public static string Journal_IsEnabled {
            get {
                return ResourceManager.GetString("Journal_IsEnabled", resourceCulture);
            }
        }
        
        public static string Journal_No {
            get {
                return ResourceManager.GetString("Journal_No", resourceCulture);
            }
        }
        
        public static string Journal_Operator {
            get {
                return ResourceManager.GetString("Journal_Operator", resourceCulture);
            }
        }
        
        public static string Journal_PeakCalibrationFunc {
            get {
                return ResourceManager.GetString("Journal_PeakCalibrationFunc", resourceCulture);
            }
        }
        
        public static string Journal_PeakConcentration {
            get {
                return ResourceManager.GetString("Journal_PeakConcentration", resourceCulture);
            }
        }
        
        public static string Journal_PeakConcentrationDelta {
            get {
                return ResourceManager.GetString("Journal_PeakConcentrationDelta", resourceCulture);
            }
        }
        
        public static string Journal_PeakConcentrationMaxLimit {
            get {
                return ResourceManager.GetString("Journal_PeakConcentrationMaxLimit", resourceCulture);
            }
        }
        
        public static string Journal_PeakConcentrationMinLimit {
            get {
                return ResourceManager.GetString("Journal_PeakConcentrationMinLimit", resourceCulture);
            }
        }
        
        public static string Journal_PeakConcentrationMultiplier {
            get {
                return ResourceManager.GetString("Journal_PeakConcentrationMultiplier", resourceCulture);
            }
        }
        
        public static string Journal_PeakConcentrationUnit {
            get {
                return ResourceManager.GetString("Journal_PeakConcentrationUnit", resourceCulture);
            }
        }
        
        public static string Journal_PeakGroup {
            get {
                return ResourceManager.GetString("Journal_PeakGroup", resourceCulture);
            }
        }
        
        public static string Journal_PeakIdentification {
            get {
                return ResourceManager.GetString("Journal_PeakIdentification", resourceCulture);
            }
        }
        
        public static string Journal_PeakIsPointsEdited {
            get {
                return ResourceManager.GetString("Journal_PeakIsPointsEdited", resourceCulture);
            }
        }
        
        public static string Journal_PeakName {
            get {
                return ResourceManager.GetString("Journal_PeakName", resourceCulture);
            }
        }
        
        public static string Journal_PeakPointsBegin {
            get {
                return ResourceManager.GetString("Journal_PeakPointsBegin", resourceCulture);
            }
        }
        
        public static string Journal_PeakPointsEnd {
            get {
                return ResourceManager.GetString("Journal_PeakPointsEnd", resourceCulture);
            }
        }
        
        public static string Journal_PeakPointsTop {
            get {
                return ResourceManager.GetString("Journal_PeakPointsTop", resourceCulture);
            }
        }
        
        public static string Journal_PeakResponse {
            get {
                return ResourceManager.GetString("Journal_PeakResponse", resourceCulture);
            }
        }
        
        public static string Journal_PeakRetentionBeginTime {
            get {
                return ResourceManager.GetString("Journal_PeakRetentionBeginTime", resourceCulture);
            }
        }
        
        public static string Journal_PeakRetentionEndTime {
            get {
                return ResourceManager.GetString("Journal_PeakRetentionEndTime", resourceCulture);
            }
        }
        
        public static string Journal_PeakStandard {
            get {
                return ResourceManager.GetString("Journal_PeakStandard", resourceCulture);
            }
        }
        
        public static string Journal_Process {
            get {
                return ResourceManager.GetString("Journal_Process", resourceCulture);
            }
        }
        
        public static string Journal_ProcessBySample {
            get {
                return ResourceManager.GetString("Journal_ProcessBySample", resourceCulture);
            }
        }
        
        public static string Journal_ProcessCalibrationMethod {
            get {
                return ResourceManager.GetString("Journal_ProcessCalibrationMethod", resourceCulture);
            }
        }
        
        public static string Journal_ProcessCalibrationSignificanceCheck {
            get {
                return ResourceManager.GetString("Journal_ProcessCalibrationSignificanceCheck", resourceCulture);
            }
        }
        
        public static string Journal_ProcessCalibrationUseDelta {
            get {
                return ResourceManager.GetString("Journal_ProcessCalibrationUseDelta", resourceCulture);
            }
        }
        
        public static string Journal_ProcessCalibrationUseInverseRelation {
            get {
                return ResourceManager.GetString("Journal_ProcessCalibrationUseInverseRelation", resourceCulture);
            }
        }
        
        public static string Journal_ProcessCalibrationUseRelativeInternalStandard {
            get {
                return ResourceManager.GetString("Journal_ProcessCalibrationUseRelativeInternalStandard", resourceCulture);
            }
        }
        
        public static string Journal_ProcessCalibrationUseVolume {
            get {
                return ResourceManager.GetString("Journal_ProcessCalibrationUseVolume", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIdentificationDeadTime {
            get {
                return ResourceManager.GetString("Journal_ProcessIdentificationDeadTime", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIdentificationIndex {
            get {
                return ResourceManager.GetString("Journal_ProcessIdentificationIndex", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIdentificationRemoveUnknowns {
            get {
                return ResourceManager.GetString("Journal_ProcessIdentificationRemoveUnknowns", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIdentificationReper {
            get {
                return ResourceManager.GetString("Journal_ProcessIdentificationReper", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIdentificationUseUndetectedRepers {
            get {
                return ResourceManager.GetString("Journal_ProcessIdentificationUseUndetectedRepers", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIdentificationUsual {
            get {
                return ResourceManager.GetString("Journal_ProcessIdentificationUsual", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegration {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegration", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationAsymmetry {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationAsymmetry", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationBase {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationBase", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationDisableEvents {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationDisableEvents", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationMinArea {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationMinArea", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationMinHeight {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationMinHeight", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationMinWidth {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationMinWidth", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationPlateau {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationPlateau", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationRider {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationRider", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationTemplate {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationTemplate", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationThreshold {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationThreshold", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationWidth1 {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationWidth1", resourceCulture);
            }
        }
        
        public static string Journal_ProcessIntegrationWidth2 {
            get {
                return ResourceManager.GetString("Journal_ProcessIntegrationWidth2", resourceCulture);
            }
        }
        
        public static string Journal_ProcessQuantitation {
            get {
                return ResourceManager.GetString("Journal_ProcessQuantitation", resourceCulture);
            }
        }
        
        public static string Journal_ProcessQuantitationAverage {
            get {
                return ResourceManager.GetString("Journal_ProcessQuantitationAverage", resourceCulture);
            }
        }
        
        public static string Journal_ProcessQuantitationBasic {
            get {
                return ResourceManager.GetString("Journal_ProcessQuantitationBasic", resourceCulture);
            }
        }
        
        public static string Journal_ProcessQuantitationMethod {
            get {
                return ResourceManager.GetString("Journal_ProcessQuantitationMethod", resourceCulture);
            }
        }
        
        public static string Journal_ProcessQuantitationNorm {
            get {
                return ResourceManager.GetString("Journal_ProcessQuantitationNorm", resourceCulture);
            }
        }
        
        public static string Journal_ProcessQuantitationProcessUnknowns {
            get {
                return ResourceManager.GetString("Journal_ProcessQuantitationProcessUnknowns", resourceCulture);
            }
        }
        
        public static string Journal_Report {
            get {
                return ResourceManager.GetString("Journal_Report", resourceCulture);
            }
        }
        
        public static string Journal_SamplesStartTime {
            get {
                return ResourceManager.GetString("Journal_SamplesStartTime", resourceCulture);
            }
        }
        
        public static string Journal_StringsValue {
            get {
                return ResourceManager.GetString("Journal_StringsValue", resourceCulture);
            }
        }
        
        public static string Journal_Time {
            get {
                return ResourceManager.GetString("Journal_Time", resourceCulture);
            }
        }
        
        public static string Journal_TimePercent {
            get {
                return ResourceManager.GetString("Journal_TimePercent", resourceCulture);
            }
        }
        
        public static string Journal_TimeValue {
            get {
                return ResourceManager.GetString("Journal_TimeValue", resourceCulture);
            }
        }
        
        public static string Journal_UserInfoColumn {
            get {
                return ResourceManager.GetString("Journal_UserInfoColumn", resourceCulture);
            }
        }
        
        public static string Journal_UserlnfoLaboratoryName {
            get {
                return ResourceManager.GetString("Journal_UserlnfoLaboratoryName", resourceCulture);
            }
        }
        
        public static string Journal_UserlnfoManualAmbientPressure {
            get {
                return ResourceManager.GetString("Journal_UserlnfoManualAmbientPressure", resourceCulture);
            }
        }
        
        public static string Journal_UserlnfoManualAmbientTemperature {
            get {
                return ResourceManager.GetString("Journal_UserlnfoManualAmbientTemperature", resourceCulture);
            }
        }
        
        public static string Journal_UserlnfoProtocolNumber {
            get {
                return ResourceManager.GetString("Journal_UserlnfoProtocolNumber", resourceCulture);
            }
        }
        
        public static string Journal_Value {
            get {
                return ResourceManager.GetString("Journal_Value", resourceCulture);
            }
        }
        
        public static string Journal_Yes {
            get {
                return ResourceManager.GetString("Journal_Yes", resourceCulture);
            }
        }
        
        public static string Journal_Удалены_точки_компонента {
            get {
                return ResourceManager.GetString("Journal_Удалены_точки_компонента", resourceCulture);
            }
        }
        
        public static string Mail_Send_Лабороатория_ПОиВТ {
            get {
                return ResourceManager.GetString("Mail_Send_Лабороатория_ПОиВТ", resourceCulture);
            }
        }
        
        public static string MethodOrder_ByCreateDate {
            get {
                return ResourceManager.GetString("MethodOrder_ByCreateDate", resourceCulture);
            }
        }
        
        public static string MethodOrder_ByName {
            get {
                return ResourceManager.GetString("MethodOrder_ByName", resourceCulture);
            }
        }
        
        public static string MethodOrder_ByWriteDate {
            get {
                return ResourceManager.GetString("MethodOrder_ByWriteDate", resourceCulture);
            }
        }
        
        public static string MethodOrder_None {
            get {
                return ResourceManager.GetString("MethodOrder_None", resourceCulture);
            }
        }
        
        public static string OnlinePeakFindType_Classic {
            get {
                return ResourceManager.GetString("OnlinePeakFindType_Classic", resourceCulture);
            }
        }
        
        public static string OnlinePeakFindType_Fast {
            get {
                return ResourceManager.GetString("OnlinePeakFindType_Fast", resourceCulture);
            }
        }
        
        public static string OnlinePeakFindType_Process {
            get {
                return ResourceManager.GetString("OnlinePeakFindType_Process", resourceCulture);
            }
        }
        
        public static string OPN_ClosedUnopenedScob {
            get {
                return ResourceManager.GetString("OPN_ClosedUnopenedScob", resourceCulture);
            }
        }
        
        public static string OPN_CloseScob {
            get {
                return ResourceManager.GetString("OPN_CloseScob", resourceCulture);
            }
        }
        
        public static string OPN_CommaInConst {
            get {
                return ResourceManager.GetString("OPN_CommaInConst", resourceCulture);
            }
        }
        
        public static string OPN_EmptyScob {
            get {
                return ResourceManager.GetString("OPN_EmptyScob", resourceCulture);
            }
        }
        
        public static string OPN_ExpressionEmpty {
            get {
                return ResourceManager.GetString("OPN_ExpressionEmpty", resourceCulture);
            }
        }
        
        public static string OPN_ExtraOperator {
            get {
                return ResourceManager.GetString("OPN_ExtraOperator", resourceCulture);
            }
        }
        
        public static string OPN_ExtraOperatorInEnd {
            get {
                return ResourceManager.GetString("OPN_ExtraOperatorInEnd", resourceCulture);
            }
        }
        
        public static string OPN_Missed {
            get {
                return ResourceManager.GetString("OPN_Missed", resourceCulture);
            }
        }
        
        public static string OPN_MissedNumberOperator {
            get {
                return ResourceManager.GetString("OPN_MissedNumberOperator", resourceCulture);
            }
        }
        
        public static string OPN_MissedOperatorFuncScob {
            get {
                return ResourceManager.GetString("OPN_MissedOperatorFuncScob", resourceCulture);
            }
        }
        
        public static string OPN_MissedOperatorNumberScob {
            get {
                return ResourceManager.GetString("OPN_MissedOperatorNumberScob", resourceCulture);
            }
        }
        
        public static string OPN_MissedScobOperator {
            get {
                return ResourceManager.GetString("OPN_MissedScobOperator", resourceCulture);
            }
        }
        
        public static string OPN_OpenScob {
            get {
                return ResourceManager.GetString("OPN_OpenScob", resourceCulture);
            }
        }
        
        public static string OPN_OperatorMissed {
            get {
                return ResourceManager.GetString("OPN_OperatorMissed", resourceCulture);
            }
        }
        
        public static string OPN_OrFuncionWrong {
            get {
                return ResourceManager.GetString("OPN_OrFuncionWrong", resourceCulture);
            }
        }
        
        public static string OPN_TwoOperator {
            get {
                return ResourceManager.GetString("OPN_TwoOperator", resourceCulture);
            }
        }
        
        public static string OPN_TwoOrMoreCommaNumber {
            get {
                return ResourceManager.GetString("OPN_TwoOrMoreCommaNumber", resourceCulture);
            }
        }
        
        public static string OPN_UnknownSymbol {
            get {
                return ResourceManager.GetString("OPN_UnknownSymbol", resourceCulture);
            }
        }
        
        public static string OPN_WrongFisrtOperator {
            get {
                return ResourceManager.GetString("OPN_WrongFisrtOperator", resourceCulture);
            }
        }
        
        public static string Orientation_Horizontal {
            get {
                return ResourceManager.GetString("Orientation_Horizontal", resourceCulture);
            }
        }
        
        public static string Orientation_Vertical {
            get {
                return ResourceManager.GetString("Orientation_Vertical", resourceCulture);
            }
        }
        
        public static string PanelStage_Analysis {
            get {
                return ResourceManager.GetString("PanelStage_Analysis", resourceCulture);
            }
        }
        
        public static string PanelStage_Blowing {
            get {
                return ResourceManager.GetString("PanelStage_Blowing", resourceCulture);
            }
        }
        
        public static string PanelStage_BlowingPreparation {
            get {
                return ResourceManager.GetString("PanelStage_BlowingPreparation", resourceCulture);
            }
        }
        
        public static string PanelStage_Cooling {
            get {
                return ResourceManager.GetString("PanelStage_Cooling", resourceCulture);
            }
        }
        
        public static string PanelStage_Economy {
            get {
                return ResourceManager.GetString("PanelStage_Economy", resourceCulture);
            }
        }
        
        public static string PanelStage_FatalError {
            get {
                return ResourceManager.GetString("PanelStage_FatalError", resourceCulture);
            }
        }
        
        public static string PanelStage_Firing {
            get {
                return ResourceManager.GetString("PanelStage_Firing", resourceCulture);
            }
        }
        
        public static string PanelStage_Null {
            get {
                return ResourceManager.GetString("PanelStage_Null", resourceCulture);
            }
        }
        
        public static string PanelStage_Preparation {
            get {
                return ResourceManager.GetString("PanelStage_Preparation", resourceCulture);
            }
        }
        
        public static string PanelStage_Ready {
            get {
                return ResourceManager.GetString("PanelStage_Ready", resourceCulture);
            }
        }
        
        public static string PanelStage_Sleeping {
            get {
                return ResourceManager.GetString("PanelStage_Sleeping", resourceCulture);
            }
        }
        
        public static string PanelStage_Waiting {
            get {
                return ResourceManager.GetString("PanelStage_Waiting", resourceCulture);
            }
        }
        
        public static string PassportFields_CreateNew_Пользовательское_поле {
            get {
                return ResourceManager.GetString("PassportFields_CreateNew_Пользовательское_поле", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Брак_ {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Брак_", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Градуировочный_уровень {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Градуировочный_уровень", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Давление_окружающей_среды {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Давление_окружающей_среды", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Давление_окружающей_среды__датчик_ {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Давление_окружающей_среды__датчик_", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Дата_и_время_анализа {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Дата_и_время_анализа", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Дата_и_время_отбора_пробы {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Дата_и_время_отбора_пробы", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Единицы_измерения_объёма {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Единицы_измерения_объёма", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Количество {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Количество", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Колонка {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Колонка", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Комментарии {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Комментарии", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Место_отбора {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Место_отбора", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Название_лаборатории {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Название_лаборатории", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Название_пробы {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Название_пробы", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Назначение {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Назначение", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Номер_протокола {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Номер_протокола", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Оператор {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Оператор", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Разведение {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Разведение", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Результат_формулы {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Результат_формулы", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Строка {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Строка", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Температура_окружающей_среды {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Температура_окружающей_среды", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Температура_окружающей_среды__датчик_ {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Температура_окружающей_среды__датчик_", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Число {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Число", resourceCulture);
            }
        }
        
        public static string PassportFields_PassportFields_Штрих_код {
            get {
                return ResourceManager.GetString("PassportFields_PassportFields_Штрих_код", resourceCulture);
            }
        }
        
        public static string PassportValueType_DateTime {
            get {
                return ResourceManager.GetString("PassportValueType_DateTime", resourceCulture);
            }
        }
        
        public static string PassportValueType_Double {
            get {
                return ResourceManager.GetString("PassportValueType_Double", resourceCulture);
            }
        }
        
        public static string PassportValueType_String {
            get {
                return ResourceManager.GetString("PassportValueType_String", resourceCulture);
            }
        }
        
        public static string PeripheryData_Progress_Анализ {
            get {
                return ResourceManager.GetString("PeripheryData_Progress_Анализ", resourceCulture);
            }
        }
        
        public static string PeripheryData_Progress_из {
            get {
                return ResourceManager.GetString("PeripheryData_Progress_из", resourceCulture);
            }
        }
        
        public static string SampleProcessCode {
            get {
                return ResourceManager.GetString("SampleProcessCode", resourceCulture);
            }
        }
        
        public static string SaveFormatType_NewType {
            get {
                return ResourceManager.GetString("SaveFormatType_NewType", resourceCulture);
            }
        }
        
        public static string SaveFormatType_OldType {
            get {
                return ResourceManager.GetString("SaveFormatType_OldType", resourceCulture);
            }
        }
        
        public static string SpectrAxis_Percent {
            get {
                return ResourceManager.GetString("SpectrAxis_Percent", resourceCulture);
            }
        }
        
        public static string SpectrAxis_Units {
            get {
                return ResourceManager.GetString("SpectrAxis_Units", resourceCulture);
            }
        }
        
        public static string SpectrInfo_GetText_мин {
            get {
                return ResourceManager.GetString("SpectrInfo_GetText_мин", resourceCulture);
            }
        }
        
        public static string SpectrInfo_GetText_скан {
            get {
                return ResourceManager.GetString("SpectrInfo_GetText_скан", resourceCulture);
            }
        }
        
        public static string SpectrResult_GetText_Высота_ {
            get {
                return ResourceManager.GetString("SpectrResult_GetText_Высота_", resourceCulture);
            }
        }
        
        public static string SpectrResultInfo_GetText__Вычтен_0_шум__0_ {
            get {
                return ResourceManager.GetString("SpectrResultInfo_GetText__Вычтен_0_шум__0_", resourceCulture);
            }
        }
        
        public static string SpectrResultInfo_GetText_Пик__0_ {
            get {
                return ResourceManager.GetString("SpectrResultInfo_GetText_Пик__0_", resourceCulture);
            }
        }
        
        public static string StaticLog_ProcessException_Обнаружена_нехватка_памяти {
            get {
                return ResourceManager.GetString("StaticLog_ProcessException_Обнаружена_нехватка_памяти", resourceCulture);
            }
        }
        
        public static string Store_ProvideValue_Path_не_может_быть_null {
            get {
                return ResourceManager.GetString("Store_ProvideValue_Path_не_может_быть_null", resourceCulture);
            }
        }
        
        public static string StreamExtension_ReadCount_Ошибка_при_чтении_Count_из_потока__Возможно_данные_повреждены {
            get {
                return ResourceManager.GetString("StreamExtension_ReadCount_Ошибка_при_чтении_Count_из_потока__Возможно_данные_повреждены", resourceCulture);
            }
        }
        
        public static string UniversalStorage_Register_Ключ_элемента_хранения_не_может_быть_пустым {
            get {
                return ResourceManager.GetString("UniversalStorage_Register_Ключ_элемента_хранения_не_может_быть_пустым", resourceCulture);
            }
        }
        
        public static string WcfConnection_DoConnect_Перед_подключением_необходимо_сначала_разорвать_старое_подключение {
            get {
                return ResourceManager.GetString("WcfConnection_DoConnect_Перед_подключением_необходимо_сначала_разорвать_старое_подключение", resourceCulture);
            }
        }
    }
}
