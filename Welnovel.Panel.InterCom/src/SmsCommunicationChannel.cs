using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Ports;
using System.Text;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.InterCom
{
    /// <summary>
    /// Sends messages as text-mode SMS through a GSM modem's AT commands on the serial port named by the
    /// "SmsComPort" application setting. A modem's ERROR ends the dialogue with an IOException, which
    /// SendMessage logs.
    /// </summary>
    public class SmsCommunicationChannel : ICommunicationChannel
    {
        static readonly string PortName = ConfigurationManager.AppSettings["SmsComPort"] ?? "COM1";

        readonly CommunicationChannelSettings _settings = new CommunicationChannelSettings();

        public string Id
        {
            get { return "SmsCommunicationChannel"; }
        }

        public CommunicationChannelSettings GetSettings()
        {
            return _settings;
        }

        public void SendMessage(IEnumerable<string> recipients, string message)
        {
            // A message the modem cannot send is logged, as the e-mail channel logs its failures.
            try
            {
                using (var port = new SerialPort(PortName) { ReadTimeout = 60000 })
                {
                    port.Open();
                    SendMessage(port.BaseStream, recipients, message);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{3f9a7c2e-81d4-4b6a-a0e5-7c2d9f4b1e86}");
            }
        }

        /// <summary>
        /// The AT dialogue with the modem on its stream: text mode, then for each recipient AT+CMGS, the
        /// text and Ctrl-Z, each step waiting for the modem's "&gt;" or OK.
        /// </summary>
        public void SendMessage(Stream modem, IEnumerable<string> recipients, string message)
        {
            Command(modem, "AT+CMGF=1\r", "OK");
            foreach (var recipient in recipients)
            {
                Command(modem, "AT+CMGS=\"" + recipient + "\"\r", ">");
                Command(modem, message + "\x1A", "OK");
            }
        }

        static void Command(Stream modem, string command, string answer)
        {
            var bytes = Encoding.ASCII.GetBytes(command);
            modem.Write(bytes, 0, bytes.Length);
            modem.Flush();

            // Replies are read line by line (the modem's echo included); the ">" prompt ends with no
            // line break.
            var line = new StringBuilder();
            while (true)
            {
                var b = modem.ReadByte();
                if (b < 0)
                    throw new EndOfStreamException("The modem closed the line after " + command.Trim());
                if (b != '\r' && b != '\n')
                {
                    line.Append((char)b);
                    if (answer == ">" && line.ToString().Trim() == ">")
                        return;
                    continue;
                }
                var reply = line.ToString().Trim();
                line.Clear();
                if (reply == answer)
                    return;
                if (reply == "ERROR" || reply.StartsWith("+CMS ERROR") || reply.StartsWith("+CME ERROR"))
                    throw new IOException("The modem answered " + reply + " to " + command.Trim());
            }
        }
    }
}
