using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;


namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    #region Содержимое сообщения
    /// <summary>
    /// Аппаратная модель автосемплера
    /// </summary>
    public interface IAutosamplerModel
    {
        /// <summary>
        /// Инициализация автосемплера
        /// </summary>
        LASInitialization Initialization { get; set; }

        /// <summary>
        /// Конфигурация автосемплера
        /// </summary>
        LASConfiguration Configuration { get; set; }

        /// <summary>
        /// Режим работы автосемплера
        /// </summary>
        LASMode Mode { get; set; }

        /// <summary>
        /// Диагностика автосемплера
        /// </summary>
        LASDiagnostics Diagnostic { get; set; }

        /// <summary>
        /// Результат диагностики
        /// </summary>
        LASDiagnosticsResult DiagnosticResults { get; set; }

        /// <summary>
        /// Режим обслуживания автосемплера
        /// </summary>
        LASService Service { get; set; }

        /// <summary>
        /// Статус автосемплера
        /// </summary>
        LASStatus Status { get; set; }

        /// <summary>
        /// Режим работы автосемплера с пользовательским программированием
        /// </summary>
        LasProgMode ProgMode { get; set; }
    }

    /// <summary>
    ///     Объект, записываемый в двоичный поток
    /// </summary>
    public interface IBinarySerializable
    {
        /// <summary>
        ///     Записать объект в поток
        /// </summary>
        void Serialize(StreamWrapper stream);
    }

    /// <summary>
    ///     Данные калибровки для пользовательского интерфейса
    /// </summary>
    public interface ICalibrationUiData
    {
        /// <summary>
        ///     Команда калибровки
        /// </summary>
        CommandId Id { get; set; }

        /// <summary>
        ///     Название
        /// </summary>
        string Name { get; set; }
    }

    /// <summary>
    ///     Класс режима
    /// </summary>
    public interface IMode
    {
        /// <summary>
        ///  Название режима
        /// </summary>
        string MethodName { get; set; }

        /// <summary>
        ///  Идентификатор режима
        /// </summary>
        string MethodId { get; set; }
    }

    /// <summary>
    ///     Результат диагностики автосемплера
    /// </summary>
    public interface ILasDiagnosticResults
    {
        /// <summary>
        ///     Общий результат тестов
        /// </summary>
        bool DeviceCommonTestResult { get; set; }

        /// <summary>
        ///     Контроль напряжения 5V
        /// </summary>
        bool DevicePlusFiveVoltsTestResult { get; set; }

        /// <summary>
        ///     Контроль напряжения 12V
        /// </summary>
        bool DevicePlusTwelveVoltsTestResult { get; set; }

        /// <summary>
        ///     Контроль напряжения 24V
        /// </summary>
        bool DevicePlusTwentyfourVoltsTestResult { get; set; }

        /// <summary>
        ///     Контроль оси X
        /// </summary>
        bool XAxiTestResult { get; set; }

        /// <summary>
        ///     Контроль оси У
        /// </summary>
        bool YAxiTestResult { get; set; }

        /// <summary>
        ///     Холостой ход иглы шприца
        /// </summary>
        bool ThickIdleMoveTestResult { get; set; }

        /// <summary>
        ///     Холостой ход внутренней иглы
        /// </summary>
        bool ThinIdleMoveTestResult { get; set; }

        /// <summary>
        ///     Контроль сенсора
        /// </summary>
        bool TouchSensorTestResult { get; set; }

        /// <summary>
        ///     Контроль крана
        /// </summary>
        bool TapPositionTestResult { get; set; }
    }

    /// <summary>
    ///     Режим обслуживания автосемплера
    /// </summary>
    public interface ILasService
    {
        /// <summary>
        ///     Датчик оси Х
        /// </summary>
        byte XAxisSensor { get; set; }

        /// <summary>
        ///     Датчик оси У
        /// </summary>
        byte YAxisSensor { get; set; }

        /// <summary>
        ///     Датчик внешней иглы
        /// </summary>
        byte ExternalNeedleSensor { get; set; }

        /// <summary>
        ///     Датчик внутренней иглы
        /// </summary>
        byte InternalNeedleSensor { get; set; }

        /// <summary>
        ///     Датчик запирающего механизма сенсора
        /// </summary>
        byte TouchSensor { get; set; }

        /// <summary>
        ///     Датчик сэмплинга
        /// </summary>
        byte SamplingSensor { get; set; }

        /// <summary>
        ///     Датчик открытия-закрытия дверцы
        /// </summary>
        byte DoorSensor { get; set; }

        /// <summary>
        ///     Контроль стойки 1
        /// </summary>
        byte TrayOneSensor { get; set; }

        /// <summary>
        ///     Контроль стойки 2
        /// </summary>
        byte TrayTwoSensor { get; set; }

        /// <summary>
        ///     Контроль стойки 3
        /// </summary>
        byte TrayThreeSensor { get; set; }

        /// <summary>
        ///     Контроль стойки 4
        /// </summary>
        byte TrayFourSensor { get; set; }

        /// <summary>
        ///     Тест управления краном
        /// </summary>
        byte TapControlTest { get; set; }

        /// <summary>
        ///     Тест запуска внешним стартом
        /// </summary>
        byte ExternalStartTest { get; set; }
    }

    /// <summary>
    ///     Аппаратная конфигурация автосемплера
    /// </summary>
    public interface ILasConfiguration
    {
        /// <summary>
        ///     Объём шприца
        /// </summary>
        ushort DeviceSyringeVolume { get; set; }

        /// <summary>
        ///     Делительный лимб
        /// </summary>
        float DeviceSyringeScaleLength { get; set; }

        /// <summary>
        ///     Глубина захода тонкой иглы до порта
        /// </summary>
        float DeviceThinNeedleTapInletDepth { get; set; }

        /// <summary>
        ///     Расстояние между краном и тонкой иглой
        /// </summary>
        float DeviceThinNeedleTapInletDistance { get; set; }

        /// <summary>
        ///     Глубина входа до порта для отработанной пробы
        /// </summary>
        float DeviceThickNeedleWashingPortInletDepth { get; set; }

        /// <summary>
        ///     Глубина входа до порта для отработанной пробы для тонкой иглы 
        /// </summary>
        float DeviceThinNeedleWashingPortInletDepth { get; set; }

        /// <summary>
        ///     Глубина входа до флакона с пробой для толстой иглы
        /// </summary>
        float DeviceThickNeedleSampleVialInletDepth { get; set; }

        /// <summary>
        ///     Глубина входа до флакона с пробой для тонкой иглы
        /// </summary>
        float DeviceThinNeedleSampleVialInletDepth { get; set; }
 
        /// <summary>
        ///     Глубина входа до флакона с растворителем для толстой иглы
        /// </summary>
        float DeviceThickNeedleSolventVialInletDepth { get; set; }

        /// <summary>
        ///     Глубина входа до флакона с растворителем для тонкой иглы
        /// </summary>
        float DeviceThinNeedleSolventVialInletDepth { get; set; }

        /// <summary>
        ///     Скорость перемещения каретки
        /// </summary>
        byte DeviceCarriageSpeed { get; set; }

        /// <summary>
        ///     Скорость перемещения иглы
        /// </summary>
        byte DeviceNeedleSpeed { get; set; }

        /// <summary>
        ///     Скорость набора дозы при анализе
        /// </summary>
        byte DeviceSyringeAnalysisSpeed { get; set; }

        /// <summary>
        ///     Скорость набора дозы при промывке
        /// </summary>
        byte DeviceSyringeWashingSpeed { get; set; }

        /// <summary>
        ///     Объём, на который шприц должен опорожниться перед набором дозы
        /// </summary>
        float DeviceEmptyVolume { get; set; }

        /// <summary>
        ///     Коэффициент превышения объёма шприца
        /// </summary>
        float DeviceOverflowCoefficient { get; set; }

        /// <summary>
        ///     Задержка между пуском и набором пробы
        /// </summary>
        byte DeviceInjectionDelay { get; set; }

        /// <summary>
        ///      Задержка между срабатыванием сенсора и остановкой иглы
        /// </summary>
        byte DeviceSelectionDelay { get; set; }

        /// <summary>
        ///     Объём доборной дозы
        /// </summary>
        float DeviceAdditionalVolume { get; set; }

        /// <summary>
        ///     Объём петли
        /// </summary>
        ushort DeviceLoopVolume { get; set; }

        /// <summary>
        ///     Объём воздушного сегмента после забора пробы
        /// </summary>
        float DeviceAirSegment { get; set; }

        /// <summary>
        ///     Тактовый старт
        /// </summary>
        bool HardwareStart { get; set; }
    }
    #endregion

    #region Поля режима работы LAS

    /// <summary>
    ///     Объект режима работы автосемплера
    /// </summary>
    public interface ILasMode
    {
        /// <summary>
        ///     Проверять порт для отработанной пробы перед отбором пробы
        /// </summary> 
        bool CheckWashingPortBeforeDose { get; set; }

        /// <summary>
        ///     Проверять порт ввода в ГХ перед отбором пробы
        /// </summary>
        bool CheckWashingInjectionPortBeforeDose { get; set; }

        /// <summary>
        ///     Проверять флакон с растворителем перед отбором пробы
        /// </summary>
        bool CheckSolventWashingInVialBeforeDose { get; set; }

        /// <summary>
        ///     Кол-во циклов промывок в порте для отработанной пробы перед отбором пробы
        /// </summary>
        byte WashingPortBeforeDoseNumber { get; set; }

        /// <summary>
        ///     Кол-во циклов промывок в порте ввода в ГХ перед отбором пробы
        /// </summary>
        byte WashingInjectionPortBeforeDoseNumber { get; set; }

        /// <summary>
        ///     Кол-во циклов промывок в флаконе с растворителем перед отбором пробы
        /// </summary>
        byte SolventWashingInVialBeforeDoseNumber { get; set; }

        /// <summary>
        ///  Объём промывки
        /// </summary>
        ushort WashingVolume { get; set; }

        /// <summary>
        ///     Номер флакона с растворителем
        /// </summary>
        byte SolventVialNumber { get; set; }

        /// <summary>
        ///     Режим: Разбавление
        /// </summary>
        bool Dilution { get; set; }

        /// <summary>
        ///     Номер флакона А
        /// </summary>
        byte VialANumber { get; set; }

        /// <summary>
        ///     Номер флакона B
        /// </summary>
        byte VialBNumber { get; set; }

        /// <summary>
        ///     Конечный объём
        /// </summary>
        float EndVolume { get; set; }

        /// <summary>
        ///     Коэффициент разбавления
        /// </summary>
        ushort DilutionCoefficient { get; set; }

        /// <summary>
        ///     Режим: Деривация
        /// </summary>
        bool Derivatization { get; set; }

        /// <summary>
        ///     Объём деривации
        /// </summary>
        float DerivatizationVolume { get; set; }

        /// <summary>
        ///     Номер флакона с реагентом
        /// </summary>
        byte ReagentVialNumber { get; set; }

        /// <summary>
        ///     Номер флакона с пробой
        /// </summary>
        byte VialNumber { get; set; }

        /// <summary>
        ///     Режим: анализ пробы
        /// </summary>
        bool CheckSampling { get; set; }

        /// <summary>
        ///     Объём анализа
        /// </summary>
        float SampleVolume { get; set; }

        /// <summary>
        ///     Кол-во циклов промывок в порте для отработанной пробы после отбора пробы
        /// </summary>
        byte WashingPortAfterDoseNumber { get; set; }

        /// <summary>
        ///     Кол-во циклов промывок в порте ввода в ГХ после отбора пробы
        /// </summary>
        byte WashingInjectionPortAfterDoseNumber { get; set; }

        /// <summary>
        ///     Кол-во циклов промывок в флаконе с растворителем после отбора пробы
        /// </summary>
        byte SolventWashingInVialAfterDoseNumber { get; set; }

        /// <summary>
        ///     Проверять порт для отработанной пробы после отбора пробы
        /// </summary>
        bool CheckWashingPortAfterDose { get; set; }

        /// <summary>
        ///     Проверять порт ввода в ГХ после отбора пробы
        /// </summary>
        bool CheckWashingInjectionPortAfterDose { get; set; }

        /// <summary>
        ///     Проверять флакон с растворителем после отбора пробы
        /// </summary>
        bool CheckSolventWashingInVialAfterDose { get; set; }

        /// <summary>
        ///     Длительность анализа
        /// </summary>
        ushort AnalysisTime { get; set; }

        /// <summary>
        ///     Название режима
        /// </summary>
        string MethodName { get; set; }

        /// <summary>
        ///     Идентификатор режима
        /// </summary>
        string MethodId { get; set; }
    }


    #endregion
}
