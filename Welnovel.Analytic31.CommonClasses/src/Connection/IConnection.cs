using Welnovel.Chromatogram.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses.PDA;

namespace Welnovel.Analytic31.CommonClasses.Connection
{
    /// <summary>
    /// Contract for one instrument panel connection; it also raises connection events and property
    /// change notices.
    /// </summary>
    public interface IConnection : IConnectionEvents, INotifyPropertyChanged
    {
        /// <summary>
        /// True while a run is being recorded.
        /// </summary>
        bool InRecord { get; }
        bool IsDeviceReady { get; }
        bool IsConnected { get; }
        bool IsPlannerActive { get; }
        PeripheryData PeripheryData { get; }
        string PlannerMethod { get; }
        string DeviceName { get; }
        double StageTime { get; }
        /// <summary>
        /// Current panel stage; StageTime goes with it.
        /// </summary>
        PanelStage Stage { get; }
        double AnalyseTime { get; }
        double AnalyseDuration { get; }
        Chromatogram.Model.Chromatogram Chromatogram { get; }
        List<FixChannel3D> Channels3D { get; }
        MSDInfo MsdInfo { get; }
        /// <summary>
        /// Count of mass spectrometer scans recorded so far.
        /// </summary>
        int GetMsdScanCount();
        /// <summary>
        /// Отображает панель
        /// </summary>
        void ShowDevice();
        /// <summary>
        /// Старт / Стоп анализа
        /// </summary>
        void StartStopAnalyse(bool force);
        /// <summary>
        /// подключается к прибору
        /// </summary>
        /// <returns>true если подключение успешно, иначе false</returns>
        bool Connect(string connectionString);
        /// <summary>
        /// проверяет возможность запуска анализа
        /// </summary>
        bool CheckForAnalyse();
        /// <summary>
        /// строка подключения к прибору
        /// </summary>
        string ConnectionString { get; }
        /// <summary>
        /// разрывает связь с прибором
        /// </summary>
        void Disconnect();
        /// <summary>
        /// Синхронизирует каналы прибора с каналами хроматограммы
        /// добавляет недостающие и удаляет лишние
        /// при удалении канала следит чтобы он не был компонентом
        /// </summary>
        /// <param name="chromatogram">хроматограмма</param>
        void SyncChannels(Chromatogram.Model.Chromatogram chromatogram);
        /// <summary>
        /// Raised when panel data processing ends; the flag tells whether the run has finished.
        /// </summary>
        event ProcessDataDelegate ProcessData;

        /// <summary>
        /// Selects which chromatogram the panel works with, by name.
        /// </summary>
        void SetCurrentChromatogram(string chromatogramName);
        /// <summary>
        /// Returns the package for the given id.
        /// </summary>
        ChromatogramPackage GetChromatogramPackage(string id);

        /// <summary>
        /// Вызывается когда загрузилась ПХ в клиент панели
        /// </summary>
        void TransferModeToPanel(Chromatogram.Model.Chromatogram chromatogram);

        /// <summary>
        /// Вызывается для уведомления всех обработчиков о том, что ПХ загружена в панель
        /// </summary>
        void CallOnMethodTransfered(ChromatogramPackage package);

        /// <summary>
        /// Вызывается для передачи параметров в метод передачи ПХ в клиент
        /// </summary>
        void TransferModeToPanelExpert(object param);

        /// <summary>
        /// Ссылка на анализ
        /// </summary>
        Func<ChromatogramPackage> Analytic31ChromatogramPackageDelegate { get; set; }
        /// <summary>
        /// Package of the view that is shown; it sits next to the delegate that supplies it.
        /// </summary>
        ChromatogramPackage Analytic31ViewChromatogramPackage { get; }

        /// <summary>
        /// Ссылка на метод загрузки ПХ
        /// </summary>
        Func<string, ChromatogramPackage> Analytic31ChromatogramLoader { get; set; }

        /// <summary>
        /// Tells the panel that a calculation has been run.
        /// </summary>
        void InformPanelCalcExecuted();

        /// <summary>
        /// Останавливает планировщик панели (процессы контроля просят об этом командой StopPlanner).
        /// </summary>
        void StopScheduler(string explanation);
    }
}
