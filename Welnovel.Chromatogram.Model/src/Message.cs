/*
 * Immutable message record built in a single constructor call: a type, a text, and an optional
 * source and action that are null when omitted.
 */
namespace Welnovel.Chromatogram.Model
{
    /// <summary>Сообщение</summary>
    public class Message
    {
        /// <summary>Инициализация</summary>
        public Message(MessageType type, string description, string source = null, System.Action action = null)
        {
            // The arguments are stored as given, without null checks.
            Type = type; Description = description; Source = source; Action = action;
        }

        /// <summary>Тип сообщения</summary>
        public MessageType Type { get; private set; }

        /// <summary>Текст сообщения</summary>
        public string Description { get; private set; }

        /// <summary>Источник сообщения</summary>     
        public string Source { get; private set; }

        /// <summary>Действие, связанное с сообщением</summary>
        public System.Action Action { get; private set; }
    }
}
