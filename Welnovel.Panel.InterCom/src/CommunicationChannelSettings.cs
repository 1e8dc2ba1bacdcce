namespace Welnovel.Panel.InterCom
{
    /// <summary>
    /// Настройки канала передачи сообщений: получатели (через ";") и текст тестового сообщения.
    /// </summary>
    public class CommunicationChannelSettings
    {
        public string TestRecipient { get; set; }

        public string TestMessage { get; set; }
    }
}
