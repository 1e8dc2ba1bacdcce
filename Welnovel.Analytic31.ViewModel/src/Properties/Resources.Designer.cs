namespace Welnovel.Analytic31.ViewModel.Properties
{
    using System.Diagnostics;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Globalization;
    using System.ComponentModel;
    using System.CodeDom.Compiler;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class Resources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("Welnovel.Analytic31.ViewModel.Properties.Resources", typeof(Welnovel.Analytic31.ViewModel.Properties.Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string Analytic31View_AddCustomMenu___настройка
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_AddCustomMenu___настройка", resourceCulture);
            }
        }

        public static string Analytic31View_AddCustomMenu_Посчитать_шум
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_AddCustomMenu_Посчитать_шум", resourceCulture);
            }
        }

        public static string Analytic31View_Analytic31View_TIC
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Analytic31View_TIC", resourceCulture);
            }
        }

        public static string Analytic31View_Analytic31View_Загрузка___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Analytic31View_Загрузка___", resourceCulture);
            }
        }

        public static string Analytic31View_Analytic31View_Сохранение___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Analytic31View_Сохранение___", resourceCulture);
            }
        }

        public static string Analytic31View_AsyncCreateSpectr__мин_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_AsyncCreateSpectr__мин_", resourceCulture);
            }
        }

        public static string Analytic31View_AsyncCreateSpectr_Создание_спектра__0_F2_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_AsyncCreateSpectr_Создание_спектра__0_F2_", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundAddGraduation_Добавление_хроматограмм___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundAddGraduation_Добавление_хроматограмм___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundBuildIntegrationTriangle_МСД_файл_повреждён
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundBuildIntegrationTriangle_МСД_файл_повреждён", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundBuildIntegrationTriangle_Построение_каналов___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundBuildIntegrationTriangle_Построение_каналов___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundCalcMiddleRecalc_Выполнение_отчёта
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundCalcMiddleRecalc_Выполнение_отчёта", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundCalcMiddleRecalc_Перерасчёт_всех_хроматограмм
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundCalcMiddleRecalc_Перерасчёт_всех_хроматограмм", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundFullGradReCalc_Заполнение_градуировочных_уровней___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundFullGradReCalc_Заполнение_градуировочных_уровней___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundFullGradReCalc_Заполнение_процессов___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundFullGradReCalc_Заполнение_процессов___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundFullGradReCalc_Заполнение_таблицы_компонентов___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundFullGradReCalc_Заполнение_таблицы_компонентов___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundFullGradReCalc_Перерасчёт___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundFullGradReCalc_Перерасчёт___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundImport_Импорт_в__0_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundImport_Импорт_в__0_", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundImport_Ошибка_импорта
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundImport_Ошибка_импорта", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundMSDPeakIdentification_Поиск_данных___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundMSDPeakIdentification_Поиск_данных___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundMSDPeakIdentification_Установка_масс___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundMSDPeakIdentification_Установка_масс___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundProcessBy_Загрузка_образца______0__
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundProcessBy_Загрузка_образца______0__", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundProcessBy_Построение_МСД_каналов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundProcessBy_Построение_МСД_каналов", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Вычитание_шумов_треугольников___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Вычитание_шумов_треугольников___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Генерация_каналов___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Генерация_каналов___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Поиск_в_библиотеке_NIST___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Поиск_в_библиотеке_NIST___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Поиск_пиков___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Поиск_пиков___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Получение_спектра_треугольников___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Получение_спектра_треугольников___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Построение_треугольников___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Построение_треугольников___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Построение_чистых_треугольников___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Построение_чистых_треугольников___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Удаление_пустых_треугольников
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Удаление_пустых_треугольников", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundSaveCalcMiddle_Сохранение_изменённых_хроматограмм___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundSaveCalcMiddle_Сохранение_изменённых_хроматограмм___", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundSaveGrad_Сохранение___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundSaveGrad_Сохранение___", resourceCulture);
            }
        }

        public static string Analytic31View_CacheEditExecute_Радактор_кэша
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CacheEditExecute_Радактор_кэша", resourceCulture);
            }
        }

        public static string Analytic31View_CacheOpen_Хроматограмма__0____не_найдена
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CacheOpen_Хроматограмма__0____не_найдена", resourceCulture);
            }
        }

        public static string Analytic31View_ChangeGraduationExecute_Выберите_хроматограммы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ChangeGraduationExecute_Выберите_хроматограммы", resourceCulture);
            }
        }

        public static string Analytic31View_CheckCache_Обновление_градуировки
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CheckCache_Обновление_градуировки", resourceCulture);
            }
        }

        public static string Analytic31View_CheckNistInitialization_Невозмоно_проинициализировать_поиск_в_NIST__Проверить_настройки_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CheckNistInitialization_Невозмоно_проинициализировать_поиск_в_NIST__Провер" +
                        "ить_настройки_", resourceCulture);
            }
        }

        public static string Analytic31View_CheckNistInitialization_Невозмоно_проинициализировать_работу_с_библиотекой_NIST__Проверить_настройки_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CheckNistInitialization_Невозмоно_проинициализировать_работу_с_библиотекой_N" +
                        "IST__Проверить_настройки_", resourceCulture);
            }
        }

        public static string Analytic31View_CheckSearchCentroid_Поиск_в_НИСТ_может_выполняться_только_по_центроидам
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CheckSearchCentroid_Поиск_в_НИСТ_может_выполняться_только_по_центроидам", resourceCulture);
            }
        }

        public static string Analytic31View_CheckSpectrumLicence_Спектр
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CheckSpectrumLicence_Спектр", resourceCulture);
            }
        }

        public static string Analytic31View_CleanPackageExecute_Очищать_нечего
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CleanPackageExecute_Очищать_нечего", resourceCulture);
            }
        }

        public static string Analytic31View_CleanPackageExecute_Хроматограмма_очищена__Удалено___0__диагностических_каналов___1__безымянных_пиков
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CleanPackageExecute_Хроматограмма_очищена__Удалено___0__диагностических_ка" +
                        "налов___1__безымянных_пиков", resourceCulture);
            }
        }

        public static string Analytic31View_Connect_Вы_действительно_хотите_остановить_анализ_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Connect_Вы_действительно_хотите_остановить_анализ_", resourceCulture);
            }
        }

        public static string Analytic31View_ConnectPeaks_Вы_точно_хотите_переместить_пик___0___на_новое_место____1__мин__
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ConnectPeaks_Вы_точно_хотите_переместить_пик___0___на_новое_место____1__мин" +
                        "__", resourceCulture);
            }
        }

        public static string Analytic31View_ConnectPeaks_Вы_точно_хотите_поменять_2_компонента_местами___0_________1__
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ConnectPeaks_Вы_точно_хотите_поменять_2_компонента_местами___0_________1__", resourceCulture);
            }
        }

        public static string Analytic31View_CreateAdvancedAboutInfo_Версия_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateAdvancedAboutInfo_Версия_", resourceCulture);
            }
        }

        public static string Analytic31View_CreateAdvancedAboutInfo_Контрольная_сумма_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateAdvancedAboutInfo_Контрольная_сумма_", resourceCulture);
            }
        }

        public static string Analytic31View_CreateAdvancedAboutInfo_Файл_ядра_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateAdvancedAboutInfo_Файл_ядра_", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCalcMiddleCommands_Выбрать_хроматограммы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCalcMiddleCommands_Выбрать_хроматограммы", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCalcMiddleCommands_Настройка_расчёта_формул
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCalcMiddleCommands_Настройка_расчёта_формул", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCalcMiddleCommands_Объеденить_формулы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCalcMiddleCommands_Объеденить_формулы", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCalcMiddleCommands_Сохранить_все_хроматограммы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCalcMiddleCommands_Сохранить_все_хроматограммы", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Вернуться_к_основному_виду_аналитика
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Вернуться_к_основному_виду_аналитика", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Вернуться_к_первоначальной_хроматограмме
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Вернуться_к_первоначальной_хроматограмме", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Вернуться_к_последней_просмотренной_хроматограмме
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Вернуться_к_последней_просмотренной_хроматограмме", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Вернуться_к_хроматограмме
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Вернуться_к_хроматограмме", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Версии___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Версии___", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Восстановить_вид_по_умолчанию
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Восстановить_вид_по_умолчанию", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Выполнить_отчёт
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Выполнить_отчёт", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Выполнить_расчёт
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Выполнить_расчёт", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Выход
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Выход", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Загрузить
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Загрузить", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Загрузить_настройки_из_файла
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Загрузить_настройки_из_файла", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Запустить_конвертер_хроматограмм
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Запустить_конвертер_хроматограмм", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Использовать_Classic_report
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Использовать_Classic_report", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Использовать_Smart_report
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Использовать_Smart_report", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_К_Аналитику
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_К_Аналитику", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Настройки
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Настройки", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Настройки_масштаба
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Настройки_масштаба", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Настройки_Модбас
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Настройки_Модбас", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Не_следовать_за_записями
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Не_следовать_за_записями", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Новое_окно
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Новое_окно", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_О_программе___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_О_программе___", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Обновить_список_хроматограмм
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Обновить_список_хроматограмм", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Обработать_как_предыдущую
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Обработать_как_предыдущую", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Открыть
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Открыть", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Открыть_лог_в_LogViewer
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Открыть_лог_в_LogViewer", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Открыть_хроматограмму_в_проводнике
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Открыть_хроматограмму_в_проводнике", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Отменить_все_изменения
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Отменить_все_изменения", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Отменить_изменения_каналов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Отменить_изменения_каналов", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Отчёт
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Отчёт", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Паспорт_как_в_предыдущей
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Паспорт_как_в_предыдущей", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Перейти_к_записываемой_хроматограмме
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Перейти_к_записываемой_хроматограмме", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Перейти_к_первой_хроматограмме_в_проекте
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Перейти_к_первой_хроматограмме_в_проекте", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Перейти_к_последней_хроматограмме_в_проекте
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Перейти_к_последней_хроматограмме_в_проекте", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Перейти_к_предыдущей_хроматограмме_в_проекте
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Перейти_к_предыдущей_хроматограмме_в_проекте", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Перейти_к_следующей_хроматограмме_в_проекте
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Перейти_к_следующей_хроматограмме_в_проекте", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Показать_групповую_обработку
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Показать_групповую_обработку", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Показать_диалог_открытия_хроматограмм
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Показать_диалог_открытия_хроматограмм", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Показать_лог_файл_в_проводнике
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Показать_лог_файл_в_проводнике", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Показать_меню_методов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Показать_меню_методов", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Показать_настроечное_окно
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Показать_настроечное_окно", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Показать_паспорт
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Показать_паспорт", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Показать_предыдущий_вид
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Показать_предыдущий_вид", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Показать_редактор_формул
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Показать_редактор_формул", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Показать_скрыть_маркер
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Показать_скрыть_маркер", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Показать_сообщения_процессов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Показать_сообщения_процессов", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Почистить_хроматограмму
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Почистить_хроматограмму", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Разделить_экран_вертикально
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Разделить_экран_вертикально", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Разделить_экран_горизонтально
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Разделить_экран_горизонтально", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Расчёт
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Расчёт", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Редактировать_кэш_хроматограмм
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Редактировать_кэш_хроматограмм", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Режим__только_чтение_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Режим__только_чтение_", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Сервисная_информация
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Сервисная_информация", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Следовать_за_записями
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Следовать_за_записями", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Сменить_вид
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Сменить_вид", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Сменить_вид_левой_панели
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Сменить_вид_левой_панели", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Сохранить
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Сохранить", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Сохранить_как___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Сохранить_как___", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Сохранить_настройки_в_файл
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Сохранить_настройки_в_файл", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Сохранить_текущую_хроматограмму_и_все_настройки
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Сохранить_текущую_хроматограмму_и_все_настройки", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Список_процессов_по_умолчнанию
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Список_процессов_по_умолчнанию", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Справка
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Справка", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Удалить_кэш_расширений_плагинов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Удалить_кэш_расширений_плагинов", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Удалить_кэш_хроматограммы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Удалить_кэш_хроматограммы", resourceCulture);
            }
        }

        public static string Analytic31View_CreateCommands_Упаковать_общий_лог
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateCommands_Упаковать_общий_лог", resourceCulture);
            }
        }

        public static string Analytic31View_CreateConnection_Несовместимая_версия_панели__0___Нужна_панель_версии__1__или_выше
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateConnection_Несовместимая_версия_панели__0___Нужна_панель_версии__1__и" +
                        "ли_выше", resourceCulture);
            }
        }

        public static string Analytic31View_CreateConnection_Показать_модбас
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateConnection_Показать_модбас", resourceCulture);
            }
        }

        public static string Analytic31View_CreateControls_Каналы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateControls_Каналы", resourceCulture);
            }
        }

        public static string Analytic31View_CreateControls_Компоненты
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateControls_Компоненты", resourceCulture);
            }
        }

        public static string Analytic31View_CreateExportMenu_Экспорт_в_AIA__netCDF_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateExportMenu_Экспорт_в_AIA__netCDF_", resourceCulture);
            }
        }

        public static string Analytic31View_CreateExportMenu_Экспорт_в_XML__Аналитик_2_x_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateExportMenu_Экспорт_в_XML__Аналитик_2_x_", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Добавить
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Добавить", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Добавить_хроматограммы_в_градуировку
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Добавить_хроматограммы_в_градуировку", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Заполнить_град__уровни
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Заполнить_град__уровни", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Заполнить_компоненты
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Заполнить_компоненты", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Заполнить_процессы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Заполнить_процессы", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Изменить_градуировку
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Изменить_градуировку", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Перерасчёт
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Перерасчёт", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Показать_градуировочное_окно
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Показать_градуировочное_окно", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Показать_градуировочные_уровни
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Показать_градуировочные_уровни", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Расчёт_средних___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Расчёт_средних___", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Сохранить
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Сохранить", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Удалить
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Удалить", resourceCulture);
            }
        }

        public static string Analytic31View_CreateGraduationCommands_Удалить_хроматограммы_из_градуировки
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateGraduationCommands_Удалить_хроматограммы_из_градуировки", resourceCulture);
            }
        }

        public static string Analytic31View_CreateImportExportCommands_Импорт
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateImportExportCommands_Импорт", resourceCulture);
            }
        }

        public static string Analytic31View_CreateImportExportCommands_Экспорт
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateImportExportCommands_Экспорт", resourceCulture);
            }
        }

        public static string Analytic31View_CreateMenuSettings_Меню
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateMenuSettings_Меню", resourceCulture);
            }
        }

        public static string Analytic31View_CreateMsdOldCommands_Отменить_переименование_старых_МСД_каналов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateMsdOldCommands_Отменить_переименование_старых_МСД_каналов", resourceCulture);
            }
        }

        public static string Analytic31View_CreateMsdOldCommands_Переименовать_старые_МСД_каналы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateMsdOldCommands_Переименовать_старые_МСД_каналы", resourceCulture);
            }
        }

        public static string Analytic31View_CreateProgramming_Редактировать_плагин
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateProgramming_Редактировать_плагин", resourceCulture);
            }
        }

        public static string Analytic31View_CreateProjectView_Основная_выбиралка_хроматограмм
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateProjectView_Основная_выбиралка_хроматограмм", resourceCulture);
            }
        }

        public static string Analytic31View_CreateTablesSettings_Таблицы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_CreateTablesSettings_Таблицы", resourceCulture);
            }
        }

        public static string Analytic31View_DataProviderLoaded_Не_могу_загрузить__0_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_DataProviderLoaded_Не_могу_загрузить__0_", resourceCulture);
            }
        }

        public static string Analytic31View_DeleteCacheChromatogramExecute_Градуировка_будет_удалена__Вы_действительно_хотите_удалить_кэш_хроматограммы_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_DeleteCacheChromatogramExecute_Градуировка_будет_удалена__Вы_действительно_" +
                        "хотите_удалить_кэш_хроматограммы_", resourceCulture);
            }
        }

        public static string Analytic31View_DeleteCacheChromatogramExecute_Кэш_пуст__Удалять_нечего
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_DeleteCacheChromatogramExecute_Кэш_пуст__Удалять_нечего", resourceCulture);
            }
        }

        public static string Analytic31View_DeleteCacheChromatogramExecute_Удалено_из_кэша__0__хроматограмм_из_них__1__градуировочных
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_DeleteCacheChromatogramExecute_Удалено_из_кэша__0__хроматограмм_из_них__1__" +
                        "градуировочных", resourceCulture);
            }
        }

        public static string Analytic31View_DeleteCacheExecute_Ошибка_удаления_файлов_кэша
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_DeleteCacheExecute_Ошибка_удаления_файлов_кэша", resourceCulture);
            }
        }

        public static string Analytic31View_DeleteCacheExecute_Файлы_кэша_успешно_удалены
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_DeleteCacheExecute_Файлы_кэша_успешно_удалены", resourceCulture);
            }
        }

        public static string Analytic31View_ExecuteCalculation_Выполнение_расчёта
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ExecuteCalculation_Выполнение_расчёта", resourceCulture);
            }
        }

        public static string Analytic31View_ExecuteRunProcess_Выполнить____0__
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ExecuteRunProcess_Выполнить____0__", resourceCulture);
            }
        }

        public static string Analytic31View_ExportToMSSearchExecuted_MS_Search_не_найден
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ExportToMSSearchExecuted_MS_Search_не_найден", resourceCulture);
            }
        }

        public static string Analytic31View_ExportTrianglesExecuted_Текстовые_файлы_режима_панели
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ExportTrianglesExecuted_Текстовые_файлы_режима_панели", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_График
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_График", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_График__общие_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_График__общие_", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_График_ДМД
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_График_ДМД", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Качественный_анализ
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Качественный_анализ", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Модбас
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Модбас", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_МСД
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_МСД", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_МСД_компоненты
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_МСД_компоненты", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Настройки_проекта
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Настройки_проекта", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_НИСТ
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_НИСТ", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Обработка_по_методу_образцу
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Обработка_по_методу_образцу", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Обработка_по_методу_планировщика
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Обработка_по_методу_планировщика", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Обработка_по_предыдущей
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Обработка_по_предыдущей", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Общие_настройки
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Общие_настройки", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Паспорт
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Паспорт", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Расширения
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Расширения", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Синхронный_график
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Синхронный_график", resourceCulture);
            }
        }

        public static string Analytic31View_GetSettingsModelView_Спектр
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetSettingsModelView_Спектр", resourceCulture);
            }
        }

        public static string Analytic31View_GetStorageParam_Настройки_проекта
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetStorageParam_Настройки_проекта", resourceCulture);
            }
        }

        public static string Analytic31View_GetStorageParam_Файлы_глобальных_настройки
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_GetStorageParam_Файлы_глобальных_настройки", resourceCulture);
            }
        }

        public static string Analytic31View_glpLogCloseAction_Комментарий_пользователя
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_glpLogCloseAction_Комментарий_пользователя", resourceCulture);
            }
        }

        public static string Analytic31View_ImportExecuted_Архив_хроматограмм
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ImportExecuted_Архив_хроматограмм", resourceCulture);
            }
        }

        public static string Analytic31View_ImportExecuted_Файлы_ANX
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ImportExecuted_Файлы_ANX", resourceCulture);
            }
        }

        public static string Analytic31View_ImportExecuted_Файлы_ANZ
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ImportExecuted_Файлы_ANZ", resourceCulture);
            }
        }

        public static string Analytic31View_ImportExecuted_Файлы_CDF
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ImportExecuted_Файлы_CDF", resourceCulture);
            }
        }

        public static string Analytic31View_InitGLP_Показать_журнал_хроматограммы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitGLP_Показать_журнал_хроматограммы", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Автоматически_найти_папку_NIST
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Автоматически_найти_папку_NIST", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Выбрать_путь_к_библиотеке_NIST
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Выбрать_путь_к_библиотеке_NIST", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Выполнить_автоматический_поиск
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Выполнить_автоматический_поиск", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Вычесть_шум
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Вычесть_шум", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_МСД_идентификация
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_МСД_идентификация", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Настроить_МСД_каналы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Настроить_МСД_каналы", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Показать_внутренности_треугольника
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Показать_внутренности_треугольника", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Показать_детали_компонента
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Показать_детали_компонента", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Присвоить_пустым_пикам_имена_кандидатов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Присвоить_пустым_пикам_имена_кандидатов", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Произвести_поиск_в_библиотеке
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Произвести_поиск_в_библиотеке", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Сохранить_как_текстовый_мсд_режим_панели
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Сохранить_как_текстовый_мсд_режим_панели", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Экспорт_в_MS_Search
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Экспорт_в_MS_Search", resourceCulture);
            }
        }

        public static string Analytic31View_InitMsdWork_Экспорт_дробных_данных
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_InitMsdWork_Экспорт_дробных_данных", resourceCulture);
            }
        }

        public static string Analytic31View_Journal_ProcessByMethod
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Journal_ProcessByMethod", resourceCulture);
            }
        }

        public static string Analytic31View_Journal_ProcessByPrev
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Journal_ProcessByPrev", resourceCulture);
            }
        }

        public static string Analytic31View_Journal_RemovePeaksParamAll
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Journal_RemovePeaksParamAll", resourceCulture);
            }
        }

        public static string Analytic31View_Journal_RemovePeaksParamNotUserCorrected
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Journal_RemovePeaksParamNotUserCorrected", resourceCulture);
            }
        }

        public static string Analytic31View_Journal_RemovePeaksParamUndetected
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Journal_RemovePeaksParamUndetected", resourceCulture);
            }
        }

        public static string Analytic31View_MakeFilter_Все_поддерживаемые_форматы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_MakeFilter_Все_поддерживаемые_форматы", resourceCulture);
            }
        }

        public static string Analytic31View_ManualSearchExecute_Спектр_пуст_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ManualSearchExecute_Спектр_пуст_", resourceCulture);
            }
        }

        public static string Analytic31View_MSDIdentificationExecute_Заполнить_данными_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_MSDIdentificationExecute_Заполнить_данными_", resourceCulture);
            }
        }

        public static string Analytic31View_MSDIdentificationExecute_Отсутсвуют_компоененты_принадлежащие_полноценным_МСД_каналам
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_MSDIdentificationExecute_Отсутсвуют_компоененты_принадлежащие_полноценным_МС" +
                        "Д_каналам", resourceCulture);
            }
        }

        public static string Analytic31View_MsdOldChannelRenameExecute_В_хроматограмме_отсутсвуют_МСД_каналы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_MsdOldChannelRenameExecute_В_хроматограмме_отсутсвуют_МСД_каналы", resourceCulture);
            }
        }

        public static string Analytic31View_MsdOldChannelRenameExecute_Все_каналы_имеют_названия_в_новом_формате
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_MsdOldChannelRenameExecute_Все_каналы_имеют_названия_в_новом_формате", resourceCulture);
            }
        }

        public static string Analytic31View_MsdOldChannelRenameExecute_Вы_точно_хотите_переименовать_каналы_МСД_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_MsdOldChannelRenameExecute_Вы_точно_хотите_переименовать_каналы_МСД_", resourceCulture);
            }
        }

        public static string Analytic31View_MsdOldChannelRenameExecute_Отсутсвуют_правила_создания_МСД_каналов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_MsdOldChannelRenameExecute_Отсутсвуют_правила_создания_МСД_каналов", resourceCulture);
            }
        }

        public static string Analytic31View_MsdOldChannelRenameExecute_Переименовано__0__каналов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_MsdOldChannelRenameExecute_Переименовано__0__каналов", resourceCulture);
            }
        }

        public static string Analytic31View_PassportAsInPrevExecute_Загрузка_хроматограммы__0__не_удалась
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_PassportAsInPrevExecute_Загрузка_хроматограммы__0__не_удалась", resourceCulture);
            }
        }

        public static string Analytic31View_RemoveGraduationChromatogramsExecute_Кэш_хроматограмм_пуст__Удалено__0__хроматограмм_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_RemoveGraduationChromatogramsExecute_Кэш_хроматограмм_пуст__Удалено__0__хро" +
                        "матограмм_", resourceCulture);
            }
        }

        public static string Analytic31View_RunConverterExecuted_Файл_не_найден___0__
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_RunConverterExecuted_Файл_не_найден___0__", resourceCulture);
            }
        }

        public static string Analytic31View_SaveAsExecute_Хроматограмма_сохранена_в___0__
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SaveAsExecute_Хроматограмма_сохранена_в___0__", resourceCulture);
            }
        }

        public static string Analytic31View_SavePackage_Текущий
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SavePackage_Текущий", resourceCulture);
            }
        }

        public static string Analytic31View_SaveStandartSampleExecute_Название_стандартного_образца
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SaveStandartSampleExecute_Название_стандартного_образца", resourceCulture);
            }
        }

        public static string Analytic31View_SaveStandartSampleExecute_Не_обнаружено_ни_одного_нормального_компонента
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SaveStandartSampleExecute_Не_обнаружено_ни_одного_нормального_компонента", resourceCulture);
            }
        }

        public static string Analytic31View_SaveStandartSampleExecute_Пустое_название_образца
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SaveStandartSampleExecute_Пустое_название_образца", resourceCulture);
            }
        }

        public static string Analytic31View_SaveStandartSampleExecute_Стандартный_образец
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SaveStandartSampleExecute_Стандартный_образец", resourceCulture);
            }
        }

        public static string Analytic31View_SetCopyRight_Версия_CLR___0_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SetCopyRight_Версия_CLR___0_", resourceCulture);
            }
        }

        public static string Analytic31View_SetCopyRight_Время_создания___0_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SetCopyRight_Время_создания___0_", resourceCulture);
            }
        }

        public static string Analytic31View_SetCopyRight_Имя_компьютера___0_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SetCopyRight_Имя_компьютера___0_", resourceCulture);
            }
        }

        public static string Analytic31View_SetCopyRight_Имя_пользователя___0_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SetCopyRight_Имя_пользователя___0_", resourceCulture);
            }
        }

        public static string Analytic31View_SetCopyRight_Операционная_система___0_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SetCopyRight_Операционная_система___0_", resourceCulture);
            }
        }

        public static string Analytic31View_SetCopyRight_Оригинальное_имя_файла___0_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SetCopyRight_Оригинальное_имя_файла___0_", resourceCulture);
            }
        }

        public static string Analytic31View_SetCopyRight_Программа_записи___0_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_SetCopyRight_Программа_записи___0_", resourceCulture);
            }
        }

        public static string Analytic31View_ShowChromatogramJournalExecute_Журнал_хроматограммы
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ShowChromatogramJournalExecute_Журнал_хроматограммы", resourceCulture);
            }
        }

        public static string Analytic31View_ShowFormulaWindow_Абсолютные_пути
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ShowFormulaWindow_Абсолютные_пути", resourceCulture);
            }
        }

        public static string Analytic31View_ShowFormulaWindow_Относительные_пути
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ShowFormulaWindow_Относительные_пути", resourceCulture);
            }
        }

        public static string Analytic31View_ShowLogMessageWindow_GLP___окно
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ShowLogMessageWindow_GLP___окно", resourceCulture);
            }
        }

        public static string Analytic31View_ShowMassDialogExecuted_Генерация_МСД_каналов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ShowMassDialogExecuted_Генерация_МСД_каналов", resourceCulture);
            }
        }

        public static string Analytic31View_ShowModBusExecute_Настройки_модбаса
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ShowModBusExecute_Настройки_модбаса", resourceCulture);
            }
        }

        public static string Analytic31View_ShowPassportWindowExecute_Паспорт
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ShowPassportWindowExecute_Паспорт", resourceCulture);
            }
        }

        public static string Analytic31View_ShowProgramEditorExecute_Использование_самописных_плагинов_при_включенном_режиме_GLP___запрещено_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ShowProgramEditorExecute_Использование_самописных_плагинов_при_включенном_реж" +
                        "име_GLP___запрещено_", resourceCulture);
            }
        }

        public static string Analytic31View_ShowProgramEditorExecute_Редактор_процессов
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_ShowProgramEditorExecute_Редактор_процессов", resourceCulture);
            }
        }

        public static string Chart3D_ToData3D_Время
        {
            get
            {
                return ResourceManager.GetString("Chart3D_ToData3D_Время", resourceCulture);
            }
        }

        public static string Chart3D_ToData3D_Массы
        {
            get
            {
                return ResourceManager.GetString("Chart3D_ToData3D_Массы", resourceCulture);
            }
        }

        public static string Chart3D_ToData3D_мин
        {
            get
            {
                return ResourceManager.GetString("Chart3D_ToData3D_мин", resourceCulture);
            }
        }

        public static string Chart3D_ToData3D_нм
        {
            get
            {
                return ResourceManager.GetString("Chart3D_ToData3D_нм", resourceCulture);
            }
        }

        public static string Chart3D_ToData3D_Отклик
        {
            get
            {
                return ResourceManager.GetString("Chart3D_ToData3D_Отклик", resourceCulture);
            }
        }

        public static string Chart3D_ToData3D_уе
        {
            get
            {
                return ResourceManager.GetString("Chart3D_ToData3D_уе", resourceCulture);
            }
        }

        public static string Chart3D_txtBlock_Скоро_появится_график___
        {
            get
            {
                return ResourceManager.GetString("Chart3D_txtBlock_Скоро_появится_график___", resourceCulture);
            }
        }

        public static string Chart3D_Отсутвуют_данные
        {
            get
            {
                return ResourceManager.GetString("Chart3D_Отсутвуют_данные", resourceCulture);
            }
        }

        public static string MSDReportSettings_Percent
        {
            get
            {
                return ResourceManager.GetString("MSDReportSettings_Percent", resourceCulture);
            }
        }

        public static string MSDReportSettings_Выполнять_расчёт_перед_отчётом
        {
            get
            {
                return ResourceManager.GetString("MSDReportSettings_Выполнять_расчёт_перед_отчётом", resourceCulture);
            }
        }

        public static string MSDReportSettings_лучших_кандидатов
        {
            get
            {
                return ResourceManager.GetString("MSDReportSettings_лучших_кандидатов", resourceCulture);
            }
        }

        public static string MSDReportSettings_Распечатывать_информарцию_для
        {
            get
            {
                return ResourceManager.GetString("MSDReportSettings_Распечатывать_информарцию_для", resourceCulture);
            }
        }

        public static string MSDReportSettings_Распечатывать_информарцию_для_кандидата_с_вероятностью_более
        {
            get
            {
                return ResourceManager.GetString("MSDReportSettings_Распечатывать_информарцию_для_кандидата_с_вероятностью_более", resourceCulture);
            }
        }

        public static string SmartReport_ShowReport_Для_отображения_настроек_отчёта_сначала_откройте_хроматограмму
        {
            get
            {
                return ResourceManager.GetString("SmartReport_ShowReport_Для_отображения_настроек_отчёта_сначала_откройте_хроматограмму", resourceCulture);
            }
        }

        public static string SmartReport_Smart_report
        {
            get
            {
                return ResourceManager.GetString("SmartReport_Smart_report", resourceCulture);
            }
        }

        public static string UserRights_CanGraphEdit_Неопознанное_сообщение_от_графика____0__
        {
            get
            {
                return ResourceManager.GetString("UserRights_CanGraphEdit_Неопознанное_сообщение_от_графика____0__", resourceCulture);
            }
        }

        public static string UserRights_ChangeCalcDenied_Изменение_настроек_расчёта_запрещено_администратором
        {
            get
            {
                return ResourceManager.GetString("UserRights_ChangeCalcDenied_Изменение_настроек_расчёта_запрещено_администратором", resourceCulture);
            }
        }

        public static string UserRights_ChangeReportSettingsDenied_Редактирование_настроек_отчёта_запрещено
        {
            get
            {
                return ResourceManager.GetString("UserRights_ChangeReportSettingsDenied_Редактирование_настроек_отчёта_запрещено", resourceCulture);
            }
        }

        public static string UserRights_CreationPeakDenied_Создание_пика_запрещено
        {
            get
            {
                return ResourceManager.GetString("UserRights_CreationPeakDenied_Создание_пика_запрещено", resourceCulture);
            }
        }

        public static string UserRights_DeletePeakDenied_Удаление_пика_заперещено
        {
            get
            {
                return ResourceManager.GetString("UserRights_DeletePeakDenied_Удаление_пика_заперещено", resourceCulture);
            }
        }

        public static string UserRights_EditChannelDenied_Редактирование_канала_запрещено
        {
            get
            {
                return ResourceManager.GetString("UserRights_EditChannelDenied_Редактирование_канала_запрещено", resourceCulture);
            }
        }

        public static string UserRights_EditMethodDenied_Редактирование_метода_запрещено
        {
            get
            {
                return ResourceManager.GetString("UserRights_EditMethodDenied_Редактирование_метода_запрещено", resourceCulture);
            }
        }

        public static string UserRights_EditPeakPointsDenied_Редактирование_точек_пика_запрещено
        {
            get
            {
                return ResourceManager.GetString("UserRights_EditPeakPointsDenied_Редактирование_точек_пика_запрещено", resourceCulture);
            }
        }

        public static string UserRights_SplitPeakDenied_Разделение_пика_запрещено_администратором
        {
            get
            {
                return ResourceManager.GetString("UserRights_SplitPeakDenied_Разделение_пика_запрещено_администратором", resourceCulture);
            }
        }

        public static string UserRights_Сменить_пользователя
        {
            get
            {
                return ResourceManager.GetString("UserRights_Сменить_пользователя", resourceCulture);
            }
        }

        public static string VersionInfo
        {
            get
            {
                return ResourceManager.GetString("VersionInfo", resourceCulture);
            }
        }

        public static string WindowMSDRulesEdit_Title
        {
            get
            {
                return ResourceManager.GetString("WindowMSDRulesEdit_Title", resourceCulture);
            }
        }

        public static string WindowMSDRulesEdit_WindowMSDRulesEdit_Старая_версия_MSDX
        {
            get
            {
                return ResourceManager.GetString("WindowMSDRulesEdit_WindowMSDRulesEdit_Старая_версия_MSDX", resourceCulture);
            }
        }

        public static string WindowMSDRulesEdit_Заданный_метод
        {
            get
            {
                return ResourceManager.GetString("WindowMSDRulesEdit_Заданный_метод", resourceCulture);
            }
        }

        public static string WindowMSDRulesEdit_Правила_создания_каналов
        {
            get
            {
                return ResourceManager.GetString("WindowMSDRulesEdit_Правила_создания_каналов", resourceCulture);
            }
        }

        public static string WindowProcessSetup_Настройка
        {
            get
            {
                return ResourceManager.GetString("WindowProcessSetup_Настройка", resourceCulture);
            }
        }

        public static string WindowProcessSetup_Отмена
        {
            get
            {
                return ResourceManager.GetString("WindowProcessSetup_Отмена", resourceCulture);
            }
        }

        public static string WindowProcessSetup_Применить
        {
            get
            {
                return ResourceManager.GetString("WindowProcessSetup_Применить", resourceCulture);
            }
        }
    

        public static string Analytic31View_BackgroundBuildIntegrationTriangle_Загрузка_данных_по_интегрированию_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundBuildIntegrationTriangle_Загрузка_данных_по_интегрированию_", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundImport_Импортирование_хроматограмм__не_удалось_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundImport_Импортирование_хроматограмм__не_удалось_", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundImport_возникла_ошибка_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundImport_возникла_ошибка_", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundImport_операция_была_отменена
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundImport_операция_была_отменена", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Зануление_зоны_другому_компоненту
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Зануление_зоны_другому_компоненту", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Поиск_для_уточнения_спектра_с_использованием_традиционного_метода
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Поиск_для_уточнения_спектра_с_использованием_традиционного_метода", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Поиск_для_уточнения_спектра_с_использованием_усложненного_метода
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Поиск_для_уточнения_спектра_с_использованием_усложненного_метода", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Работа_с_базой_NIST
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Работа_с_базой_NIST", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Создаем_список_кандидатов_из_пиков_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Создаем_список_кандидатов_из_пиков_", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Создаем_список_кандидатов_интегрирование_ионохроматограмм_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Создаем_список_кандидатов_интегрирование_ионохроматограмм_", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Создаем_список_кандидатов_построение_ионохроматограмм_
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Создаем_список_кандидатов_построение_ионохроматограмм_", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Улучшение_разрешения_с_использованием_уменьшения_диапазона_масс
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Улучшение_разрешения_с_использованием_уменьшения_диапазона_масс", resourceCulture);
            }
        }

        public static string Analytic31View_BackgroundQualityAnalyse_Финализация
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_BackgroundQualityAnalyse_Финализация", resourceCulture);
            }
        }

        public static string Analytic31View_Запись_градуировки__Сохранение_хроматограмм___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Запись_градуировки__Сохранение_хроматограмм___", resourceCulture);
            }
        }

        public static string Analytic31View_Заполнение_таблицы_уровней_градуировки___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Заполнение_таблицы_уровней_градуировки___", resourceCulture);
            }
        }

        public static string Analytic31View_Перерасчет_градуировки___
        {
            get
            {
                return ResourceManager.GetString("Analytic31View_Перерасчет_градуировки___", resourceCulture);
            }
        }
    }
}
