using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.InterCom
{
    /// <summary>
    /// Канал e-mail: письмо каждому получателю по SMTP. Сервер и отправителя SmtpClient берет из .config
    /// программы (system.net/mailSettings/smtp).
    /// </summary>
    public class EmailCommunicationChannel : IAttachableCommunicationChannel
    {
        private readonly CommunicationChannelSettings _settings = new CommunicationChannelSettings();

        public string Id
        {
            get { return "EmailCommunicationChannel"; }
        }

        public CommunicationChannelSettings GetSettings()
        {
            return _settings;
        }

        public void SendMessage(IEnumerable<string> recipients, string message)
        {
            SendMessage(recipients, message, Enumerable.Empty<string>());
        }

        public void SendMessage(IEnumerable<string> recipients, string message, IEnumerable<string> attachments)
        {
            foreach (var recipient in recipients)
            {
                // A recipient that cannot be reached is logged; the others still get their message.
                try
                {
                    // Each recipient gets a new client and message, so one failure does not stop
                    // the rest.
                    using (var client = new SmtpClient())
                    using (var mail = new MailMessage())
                    {
                        mail.To.Add(recipient);
                        // The subject is the first line of the message, so "Alarm\r\nDetails"
                        // gives "Alarm". A null message gives an empty subject.
                        mail.Subject = (message ?? string.Empty).Split('\r', '\n')[0];
                        mail.Body = message;
                        // Attachments are read again for each recipient. A missing file throws
                        // here and is logged as that recipient's failure.
                        foreach (var attachment in attachments)
                            mail.Attachments.Add(new Attachment(attachment));
                        client.Send(mail);
                    }
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{6c0e3b1a-5d2f-4e8a-9b47-2f1d8c6a0e53}");
                }
            }
        }
    }
}
