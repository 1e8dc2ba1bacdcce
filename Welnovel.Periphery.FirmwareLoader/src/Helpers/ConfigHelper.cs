/*
 * Keeps connection, firmware and device-info settings in avrubd.ini, in the sections Connection,
 * Avr, About and System. Each getter reads the file again and builds a new object, and each setter
 * writes every field back as text. Changing a property on a returned object therefore saves
 * nothing until the object is assigned back. Firmware builds on Info: its getter calls the Info
 * getter, and its setter calls the Info setter.
 */
using System.IO.Ports;
using Welnovel.Periphery.FirmwareLoader.Client;
using Welnovel.Periphery.FirmwareLoader.Models.Firmware;

namespace Welnovel.Periphery.FirmwareLoader.Helpers
{
    public static class ConfigHelper
    {
        private static readonly IniFileHelper _iniFileHelper = new IniFileHelper("avrubd.ini");

        /// <summary>
        /// Missing or non-numeric values fall back to defaults: Type 1, SocketPort 0, BaudRate
        /// 9600, StopBits 0, DataBits 5, Parity 0, Handshake 0. Enum values are stored as integers
        /// and cast back with no range check.
        /// </summary>
        public static ConnectionData ConnectionData
        {
            get
            {
                int parsed;
                return new ConnectionData
                {
                    Type = (ConnectionType)(int.TryParse(_iniFileHelper.Read("Type", "Connection"), out parsed) ? parsed : 1),
                    IP = _iniFileHelper.Read("IP", "Connection"),
                    SocketPort = int.TryParse(_iniFileHelper.Read("SocketPort", "Connection"), out parsed) ? parsed : 0,
                    ComPortName = _iniFileHelper.Read("Port", "Connection"),
                    BaudRate = int.TryParse(_iniFileHelper.Read("BaudRate", "Connection"), out parsed) ? parsed : 9600,
                    StopBits = (StopBits)(int.TryParse(_iniFileHelper.Read("StopBits", "Connection"), out parsed) ? parsed : 0),
                    DataBits = int.TryParse(_iniFileHelper.Read("DataBits", "Connection"), out parsed) ? parsed : 5,
                    Parity = (Parity)(int.TryParse(_iniFileHelper.Read("Parity", "Connection"), out parsed) ? parsed : 0),
                    Handshake = (Handshake)(int.TryParse(_iniFileHelper.Read("Handshake", "Connection"), out parsed) ? parsed : 0),
                };
            }
            // Enums are written as integers so that the getter's int parse can read them back.
            set
            {
                _iniFileHelper.Write("Type", ((int)value.Type).ToString(), "Connection");
                _iniFileHelper.Write("IP", value.IP, "Connection");
                _iniFileHelper.Write("SocketPort", value.SocketPort.ToString(), "Connection");
                _iniFileHelper.Write("Port", value.ComPortName, "Connection");
                _iniFileHelper.Write("BaudRate", value.BaudRate.ToString(), "Connection");
                _iniFileHelper.Write("StopBits", ((int)value.StopBits).ToString(), "Connection");
                _iniFileHelper.Write("DataBits", value.DataBits.ToString(), "Connection");
                _iniFileHelper.Write("Parity", ((int)value.Parity).ToString(), "Connection");
                _iniFileHelper.Write("Handshake", ((int)value.Handshake).ToString(), "Connection");
            }
        }

        /// <summary>
        /// IsAes and IsSendRst are true only when the stored text parses as a true boolean. The
        /// non-short-circuit &amp; still reads parsed, which TryParse sets to false on failure.
        /// </summary>
        public static Models.Firmware.Firmware Firmware
        {
            get
            {
                bool parsed;
                return new Models.Firmware.Firmware {
                    Info = Info,
                    Aes128 = _iniFileHelper.Read("AES128Key", "Avr"),
                    IsAes = bool.TryParse(_iniFileHelper.Read("AES128", "Avr"), out parsed) & parsed,
                    IsSendRst = bool.TryParse(_iniFileHelper.Read("SendRST", "Avr"), out parsed) & parsed
                };
            }
            set
            {
                Info = value.Info;
                _iniFileHelper.Write("AES128", value.IsAes.ToString(), "Avr");
                _iniFileHelper.Write("AES128Key", value.Aes128, "Avr");
                _iniFileHelper.Write("SendRST", value.IsSendRst.ToString(), "Avr");
            }
        }

        /// <summary>
        /// FrameLen lives under System and the other fields under About or Avr; when values can't
        /// be parsed, FrameLen defaults to 128 and FlashSize to 56536. BuildDate and Flags are not
        /// stored, so they come back as their defaults.
        /// </summary>
        public static Info Info
        {
            get
            {
                int parsed;
                return new Info {
                    Name = _iniFileHelper.Read("Name", "About"),
                    Version = _iniFileHelper.Read("Version", "About"),
                    Comment = _iniFileHelper.Read("Comment", "About"),
                    FrameLen = int.TryParse(_iniFileHelper.Read("FrameLen", "System"), out parsed) ? parsed : 128,
                    FlashSize = int.TryParse(_iniFileHelper.Read("FlashSize", "Avr"), out parsed) ? parsed : 56536,
                    CmdRst = _iniFileHelper.Read("CmdRst", "Avr"),
                    KeyHex = _iniFileHelper.Read("KeyHex", "Avr")
                };
            }
            set
            {
                _iniFileHelper.Write("Name", value.Name, "About");
                _iniFileHelper.Write("Version", value.Version, "About");
                _iniFileHelper.Write("Comment", value.Comment, "About");
                _iniFileHelper.Write("FrameLen", value.FrameLen.ToString(), "System");
                _iniFileHelper.Write("FlashSize", value.FlashSize.ToString(), "Avr");
                _iniFileHelper.Write("KeyHex", value.KeyHex, "Avr");
                _iniFileHelper.Write("CmdRST", value.CmdRst, "Avr");
            }
        }
    }
}
