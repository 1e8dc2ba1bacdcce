using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Welnovel.Panel.InterCom;
using Xunit;

namespace Welnovel.Panel.Logic.Tests
{
    public class SmsChannelTests
    {
        const string Message = "The analysis was executed successfully.";

        [Fact]
        public void SmsChannelSendsEachRecipientItsMessage()
        {
            var sent = Send("+79001112233;;+79004445566;");

            Assert.Equal(new[] { "+79001112233", "+79004445566" }, sent.Select(s => s.Item1));
            Assert.All(sent, s => Assert.Equal(Message, s.Item2));
        }

        [Fact]
        public void SmsChannelReportsTheModemsError()
        {
            var error = Assert.Throws<IOException>(() => Send("+79001112233;operator"));
            Assert.Contains("ERROR", error.Message);
        }

        /// <summary>
        /// The channel found as the program finds it sends to the recipients split as its callers split
        /// them, over an in-process line to the modem the test plays.
        /// </summary>
        static List<Tuple<string, string>> Send(string recipients)
        {
            var channel = (SmsCommunicationChannel)CommunicationChannelsPluginManager.Instance["SmsCommunicationChannel"];
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var line = new TcpClient())
                {
                    line.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    using (var modemSide = listener.AcceptTcpClient())
                    {
                        var modem = Task.Run(() => PlayModem(modemSide.GetStream()));
                        var stream = line.GetStream();
                        stream.ReadTimeout = 15000;
                        try
                        {
                            channel.SendMessage(stream, recipients.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries), Message);
                        }
                        finally
                        {
                            line.Client.Shutdown(SocketShutdown.Send);
                        }
                        return modem.Result;
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// A GSM modem in text mode: it echoes what it reads, answers AT+CMGF=1 with OK, AT+CMGS with the
        /// "&gt; " prompt when the number is a phone number (else ERROR), and the text ended by Ctrl-Z with
        /// +CMGS and OK; it returns the (number, text) of each message it sent.
        /// </summary>
        static List<Tuple<string, string>> PlayModem(Stream line)
        {
            var sent = new List<Tuple<string, string>>();
            var input = new StringBuilder();
            string number = null;
            int b;
            while ((b = line.ReadByte()) >= 0)
            {
                line.WriteByte((byte)b);
                if (b != (number == null ? '\r' : 0x1A))
                {
                    input.Append((char)b);
                    continue;
                }
                var text = input.ToString();
                input.Clear();
                string reply;
                if (number != null)
                {
                    sent.Add(Tuple.Create(number, text));
                    number = null;
                    reply = "\r\n+CMGS: " + sent.Count + "\r\n\r\nOK\r\n";
                }
                else if (text == "AT+CMGF=1")
                    reply = "\r\nOK\r\n";
                else if (text.StartsWith("AT+CMGS=\"") && text.Substring(9).TrimEnd('"').All(c => c == '+' || char.IsDigit(c)))
                {
                    number = text.Substring(9).TrimEnd('"');
                    reply = "\r\n> ";
                }
                else
                    reply = "\r\nERROR\r\n";
                var bytes = Encoding.ASCII.GetBytes(reply);
                line.Write(bytes, 0, bytes.Length);
            }
            return sent;
        }
    }
}
