using System.Collections.Generic;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.InterCom
{
    /// <summary>
    /// Канал передачи сообщений (e-mail, SMS...). Каналы находит CommunicationChannelsPluginManager по Id;
    /// редактор настроек канала - плагин ICommunicationChannelSettingsUi с тем же Id (Welnovel.Panel.InterCom.UI).
    /// </summary>
    public interface ICommunicationChannel : IPluginMetadata
    {
        /// <summary>
        /// Настройки канала (редактор настроек привязывается к ним).
        /// </summary>
        CommunicationChannelSettings GetSettings();

        /// <summary>
        /// Отправить сообщение получателям.
        /// </summary>
        void SendMessage(IEnumerable<string> recipients, string message);
    }

    /// <summary>
    /// Канал, который может приложить к сообщению файлы.
    /// </summary>
    public interface IAttachableCommunicationChannel : ICommunicationChannel
    {
        /// <summary>
        /// Отправить сообщение с вложенными файлами получателям.
        /// </summary>
        void SendMessage(IEnumerable<string> recipients, string message, IEnumerable<string> attachments);
    }
}
