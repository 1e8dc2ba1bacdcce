using System.Net.Sockets;
using System.Xml;
using System.Xml.Schema;  // XML Schema.
using System.Reflection;  // принадлежит к функциям системы отражения, предоставляющим возможность просматривать информацию о типе.
using System.Collections.Generic; // Collections These are the old standby, included in all versions of .NET. Use these collections to store your data as simple standalone values or as a collection of objects, managed in memory on the local computer.
using System.Globalization;   // Globalization Namespace contains classes that define culture-related objects and string information with different cultures: languages and countries/regions.

namespace Welnovel.Analytic31.PipePanelConnection 
{
    /// <summary>
    /// The numbers match the stage codes the panel sends, so they must not be changed.
    /// </summary>
    public enum GCStage 
    {
        stgNull = 0,                 // Этап в данный момент не определён
        stgPreparing = 1,            // Подготовка (главный клапан закрыт и идёт подготовка) Этот этап начинается по команде Start Up - происходит повышение давления газа-носителя, нагревание термостатов колонки и детектора. По достижении заданных значений (одновременно на обоих термостатах и в камере детектора) автоматически переходим на этап Ожидание
        stgFiring = 2,               // Только для ПИД: поджиг
        stgWaiting = 3,              // Ожидание (главный клапан закрыт, параметры выводятся на заданные значения). Это этап готовности прибора к анализу. В этом режиме на мониторе рабочего стола должны появиться оцифрованные значения текущих параметров нуля на выводящих каналах детекторов. Через несколько десятков секунд после перехода в этот режим в кадре «К» клавиатуры должен загореться светодиод на клавише «Т».
        stgReady = 4,                // Готовность (главный клапан закрыт и ПИД воспламенен) Установившиеся параметры Thr, Thd, Fg, γ, QH2  (для ПИД), a в режиме Waiting (ожидание) могут свидетельствовать о готовности прибора к анализу и могут мигать на табло «Успеваемость».
        stgAnalysis = 5,             // Анализ (этот режим начинается после открытия главного клапана) Чтобы приступить к анализу, необходимо перейти в режим «Analysis» по команде «Start» (вход в этот режим может быть также задержан интерфейсом). Изменение режима можно осуществить также и кнопкой станции.
        stgBlowing = 6,              // Продув
        stgCooling = 7,              // Охлаждение (главный клапан закрыт, термостаты выводятся на заданные значения пониженной температуры, нагрев детектора выключен) После выключения нагревания термостатов детекторов система переходит на этап Охлаждения. При достижении установившегося  (в течение 30 минут) перепада температур между термостатами ТКД и термостатом колонки значений менее 5 ºС включается подача воздуха на заслонку и осуществляется медленное охлаждение камер термостатов путем открывания заслонки
        stgSleeping = 8,             // Перевод прибора в режим ожидания
        stgEconomy = 9,              // Режим «Экономия» (без потока газа-носителя, нагревы выключены) В рассматриваемом варианте прибор после окончательного охлаждения термостатов автоматически переходит в дежурный режим, в котором восстановится достигнутый ранее показанный на индикаторе вакуум (в пределах от –4 до 0 кПа). В дежурном режиме термостаты продолжают охлаждаться, а кнопка «Stand by/Run» на лицевой панели прибора подсвечена красным светом
        stgWaitingForBlowing = 10,   // Варианты управления пробоотборником по сигналу от прибора: - Ожидание команды «Продув»
    }

	/// <summary>
	/// Only declared in this file.
	/// </summary>
	public enum ShedulerState 
    {
		None,
		Working,
		Paused,
		Finished,
		Stopped,
		Aborted,
    }

 
    /// <summary>
    /// Bit flags that are combined with | and passed to SetStateXML to choose which parts of the
    /// XML the panel applies.
    /// </summary>
    public static class ModeFlags
    {
        public const uint sxMode = 0x00000001;     // Установить режим, температуры и расходы
        public const uint sxConfig = 0x00000002;    // Установить конфигурацию модуля
        public const uint sxExpert = 0x00000004;   // Установить ручные режимы
        public const uint sxIgnition = 0x00000008;  // Восстановить режим после сброса по ошибке
        public const uint sxCooling = 0x00000010;   // Установка режимов для охлаждения прибора
        /// <summary>
        /// All bits set, which also covers any bits not named above.
        /// </summary>
        public const uint sxAll = 0xffffffff;       // Установить все уставки
    }
}
