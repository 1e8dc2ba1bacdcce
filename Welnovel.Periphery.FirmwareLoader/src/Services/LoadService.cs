/*
 * Drives a block-by-block firmware transfer over an ILoaderClient. Load connects, opens with
 * either the reset command or the password, and starts a background task. The task reads device
 * responses in a loop and answers each with the next frame, a resend or a state change, then
 * disconnects when it ends. Progress and retry counts live in the shared _status. Its State ends
 * the loop and may be set by Stop while the loop runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Periphery.FirmwareLoader.Client;
using Welnovel.Periphery.FirmwareLoader.Helpers;
using Welnovel.Periphery.FirmwareLoader.Models.Firmware;
using Welnovel.Periphery.FirmwareLoader.Models.Load;
using Welnovel.Periphery.FirmwareLoader.Properties;

namespace Welnovel.Periphery.FirmwareLoader.Services
{
    /// <summary>
    ///     Сервис прошивки устройства
    /// </summary>
    public class LoadService : ILoadService
    {
        private readonly ILoadingLogService _logService;
        private readonly ILoaderClient _client;

        /// <summary>
        /// A block may be resent after up to 3 Naks. TotalRetry counts blocks that needed any
        /// resend, and a Nak fails the transfer once that count passes 10.
        /// </summary>
        private const int RetryMaxCount = 3;
        private const int TotalRetryMaxCount = 10;

        /// <summary>
        /// Reused across Load calls; StatusInit resets it each time.
        /// </summary>
        private readonly LoadStatus _status = new LoadStatus();
        /// <summary>
        /// Block number written into each frame; it starts at 1 and advances with every Ack.
        /// </summary>
        private int _packageNumber = 1;

        public LoadService(ILoadingLogService logService, ILoaderClient client)
        {
            _logService = logService;
            _client = client;
        }

        /// <summary>
        /// Остановка обновления
        /// </summary>
        public void Stop()
        {
            // Fail ends the response loop at its next condition check, after the current
            // ReadResponse returns.
            _client?.Disconnect();
            _status.State = UpdateState.Fail;
        }

        /// <summary>
        ///     Прошивает устройства 
        /// </summary>
        /// <param name="firmware">Данные прошивки</param>
        /// <param name="data">Данные для подключения</param>
        public void Load(Firmware firmware, ConnectionData data)
        {
            // A failed connect returns quietly, with no status reset and no state event.
            if( !_client.Connect(data) ) // not connected
                return;

            StatusInit(firmware);

            _packageNumber = 1;

            // The opening message is the reset command or the password, chosen by the flag from
            // the container; the device may still request the password later.
            if (firmware.IsSendRst)
            {
                _logService.WriteLog("Info", Resource.FirmwareLoader_КомандаСброса);
                SendRst(firmware);
            }
            else
            {
                SendPassword(firmware);
            }

            _logService.UpdateState(UpdateState.InProcess);

            // Load returns without waiting, and the continuation disconnects when the task ends by
            // success, failure or exception.
            var task = LoadFirmwareAsync(firmware);
            task.ContinueWith((action) =>
            {
                _client.Disconnect();
            });
        }

        private void StatusInit(Firmware firmware)
        {
            // Integer division, exact for images from PrepareFinal, which sizes them in whole
            // frames; for example, 1024 bytes with FrameLen 128 give 8 blocks.
            _status.TotalPackage = firmware.DataSize / firmware.Info.FrameLen;
            _status.TotalData = firmware.DataSize;
            _status.State = UpdateState.InProcess;
            _status.SendData = 0;
            _status.SendPackage = 0;
            _status.TotalRetry = 0;
            _status.RetryCurrentPackage = 0;
            _status.MaxRetry = RetryMaxCount;
        }
        
        private Task LoadFirmwareAsync(Firmware firmware)
        {
            return Task.Factory.StartNew(() =>
            {
                // Completed stays in the loop so the device's final UpdateSuccess can be read;
                // Fail and Success end it.
                while (_status.State == UpdateState.InProcess || _status.State == UpdateState.Completed )
                {
                    var responseByte = _client.ReadResponse();

                    switch (responseByte)
                    {
                        case ResponseType.CheckName:
                            // The device name must occur within the firmware name; otherwise the
                            // state becomes Fail with no log entry or state event.
                            if (!firmware.Info.Name.Contains(_client.DeviceName))
                            {
                                _status.State = UpdateState.Fail;
                            }
                            break;
                        case ResponseType.WaitingForPassword:
                            SendPassword(firmware);
                            break;
                        case ResponseType.Rwc:
                            SendFirmwareBlock(firmware);
                            break;
                        case ResponseType.Ack:
                            // Acks after the end marker are ignored.
                            if (_status.State != UpdateState.Completed)
                            {
                                // A block that needed resends adds one to TotalRetry on its Ack,
                                // however many resends it took.
                                if (_status.RetryCurrentPackage > 0)
                                {
                                    _status.RetryCurrentPackage = 0;
                                    _status.TotalRetry++;
                                }
                                ++_status.SendPackage;
                                ++_packageNumber;
                                _status.SendData = firmware.Info.FrameLen * _status.SendPackage;

                                // After the last block, the end byte goes out and the loop waits
                                // in Completed for the device's verdict.
                                if (_status.SendPackage == _status.TotalPackage)
                                {
                                    _client.Write(new byte[]{0x04}); //END OF TRANSMIT BLOCK
                                    _status.State = UpdateState.Completed;
                                    _logService.UpdateProgress(_status);
                                }
                                else
                                {
                                    SendFirmwareBlock(firmware);
                                }
                            }
                            break;
                        case ResponseType.Nak:
                            ++_status.RetryCurrentPackage;
                            // With RetryMaxCount 3, Naks 1 to 3 resend the same block, and the 4th
                            // fails.
                            if ((_status.RetryCurrentPackage > RetryMaxCount)||(_status.TotalRetry > TotalRetryMaxCount))
                            {
                                _status.State = UpdateState.Fail;
                                WriteLoadEndLog("Error", Resource.FirmwareLoader_КоличествоПопытокОтправкиДанных);
                            }
                            else                            
                            {
                                SendFirmwareBlock(firmware);
                            }
                            break;
                        case ResponseType.UpdateSuccess:
                            _status.State = UpdateState.Success;
                            WriteLoadEndLog("Info", Resource.FirmwareLoader_ОбновлениеЗавершеноУспешно);
                            break;
                        case ResponseType.Timeout:
                            // Before any block is acknowledged, a timeout only logs and reports
                            // the unchanged state, and the loop keeps reading; after that it fails
                            // the transfer.
                            if (_status.SendPackage > 0)
                            {
                                _status.State = UpdateState.Fail;
                            }
                            WriteLoadEndLog("Error", Resource.FirmwareLoader_Таймаут);
                            break;
                        case ResponseType.ApplicationFail:
                            // Same rule as Timeout.
                            if (_status.SendPackage > 0)
                            {
                                _status.State = UpdateState.Fail;
                            }
                            WriteLoadEndLog("Error", Resource.FirmwareLoader_ОшибкаОбновления);
                            break;
                        case ResponseType.ConnectionError:
                            _status.State = UpdateState.Fail;
                            WriteLoadEndLog("Error", Resource.FirmwareLoader_ОшибкаСоединения);
                            break;
                        case ResponseType.Unknown:
                            _status.State = UpdateState.Fail;
                            WriteLoadEndLog("Error", Resource.FirmwareLoader_НеизвестныйОтвет);
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Pushes progress, then the message, then the current state, which after an early Timeout
        /// is still InProcess.
        /// </summary>
        private void WriteLoadEndLog(string level, string message)
        {
            _logService.UpdateProgress(_status);
            _logService.WriteLog(level, message);
            _logService.UpdateState(_status.State);
        }

        private void SendRst(Firmware firmware)
        {
            // The hex text is normalized by Format, split on spaces, and each piece is turned into
            // one byte.
            _client.Write(ByteHelper.HexStringArrToBytes(HexStringFormatHelper.Format(firmware.Info.CmdRst).Split(' ')));
        }

        private void SendPassword(Firmware firmware)
        {
            // Sent at start when no reset is used, and again whenever the device asks for it.
            _client.Write(ByteHelper.HexStringArrToBytes(HexStringFormatHelper.Format(firmware.Info.KeyHex).Split(' ')));
        }

        private void SendFirmwareBlock(Firmware firmware)
        {
            // Stops a request or Nak that arrives after all blocks were acknowledged from reading
            // past the image.
            if (_status.SendPackage == _status.TotalPackage )
                return;

            // Frame: start byte, block number, its complement, FrameLen data bytes and a two-byte
            // CRC, FrameLen + 5 bytes in all.
            var data = new byte[firmware.Info.FrameLen + 5];

            data[0] = 0x01; //START OF TRANSMIT BLOCK
            data[1] = (byte)_packageNumber;
            // The block number is truncated to a byte, so 256 goes out as 0; block 1 goes out as
            // 0x01, 0xFE.
            data[2] = (byte)(255 ^ _packageNumber);

            // The offset follows acknowledged blocks, so a resend carries the same bytes.
            Array.Copy(firmware.Data, firmware.Info.FrameLen * _status.SendPackage, data, 3, firmware.Info.FrameLen);

            // The CRC covers everything before its own two slots.
            var crc = CrcHelper.MaskCrc16(data, data.Length - 2, 0x1021, 0);

            // High byte first; for example, 0x1234 is sent as 0x12, 0x34.
            data[firmware.Info.FrameLen + 3] = (byte)(crc / 256);
            data[firmware.Info.FrameLen + 4] = (byte)(crc % 256);

            _logService.WriteLog("Debug", $"Send firmware {_status.SendPackage} {_packageNumber} {_status.RetryCurrentPackage}"); 

            _client.Write(data);

            // Blocks the task thread for 250 ms after every frame, so each block takes at least
            // that long.
            Thread.Sleep(250);

            // The block number advances only on Ack, so a resend repeats the same number.

            _logService.UpdateProgress(_status);
        }
    }
}
