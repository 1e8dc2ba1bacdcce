/*
 * Lets the user pick a .prg image, reads its trailer into a RomInfo, and keeps the selection
 * marked only if a compatibility check supplied by the owner accepts it. OnOpen sets FileName and
 * Info first, so that the check sees the new Info when IsChecked is assigned. Result then holds
 * the incompatibility message or null.
 */
using System.IO;
using System.Windows.Input;
using Welnovel.Msd.AutoTune;
using System.Windows;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Tuner.Helpers;
using Microsoft.Win32;
using Welnovel.Msd.Tuner.Properties;
using System;

namespace Welnovel.Msd.Tuner.Pages
{
    internal class RomInfo
    {
        public string Version { get; private set; }
        public ushort Type { get; private set; }
        public ushort Hardware { get; private set; }
        public ushort Crc16 { get; private set; }

        /// <summary>
        /// The last eight bytes hold four little-endian UInt16 values: the offset of the version
        /// string, then Type, Hardware and Crc16. The code then seeks back to that offset to read
        /// Version. Disposing the BinaryReader also closes the stream.
        /// </summary>
        public RomInfo(Stream stream)
        {
            stream.Seek(-8, SeekOrigin.End);
            using (var r = new BinaryReader(stream))
            {
                var pos = r.ReadUInt16();
                Type = r.ReadUInt16();
                Hardware = r.ReadUInt16();
                Crc16 = r.ReadUInt16();
                stream.Seek(pos, SeekOrigin.Begin);
                Version = stream.ReadString();
            }
        }
    }

    internal class RomSelector : NotifyPropertyChanged
    {
        private readonly Func<RomSelector, bool> _check;
        private string _fileName;
        private RomInfo _info;
        private bool _isChecked;
        private string _result;

        public string FileName
        {
            get { return _fileName;}
            private set { SetProperty(ref _fileName, value); }
        }

        public RomInfo Info
        {
            get { return _info; }
            private set { SetProperty(ref _info, value); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            // Because of the short-circuit, assigning false is stored without calling _check, and
            // assigning true is kept only if _check accepts this selector.
            set { SetProperty(ref _isChecked, value && _check(this)); }
        }

        public string Result
        {
            get { return _result; }
            set { SetProperty(ref _result, value); }
        }

        public ICommand Open
        {
            get
            {
                return new Command(OnOpen);
            }
        }

        private void OnOpen(object obj)
        {
            var dlg = new OpenFileDialog
            {
                DefaultExt = ".prg",
                Filter = "Prg files (*.prg)|*.prg|All files (*.*)|*.*"
            };

            if (dlg.ShowDialog() != true)
                return;

            FileName = dlg.FileName;
            Info = new RomInfo(dlg.OpenFile());
            IsChecked = true;
            // Reads the flag back after the check has filtered it, then picks the message.
            Result = IsChecked ? null : Resources.Msg_Incompatible;
        }

        public RomSelector(Func<RomSelector, bool> check)
        {
            _check = check;
        }
    }
}
