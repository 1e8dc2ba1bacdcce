/*
 * Builds outgoing autosampler frames and turns incoming bytes into frames that update the shared
 * AutoSamplerModel. Each outgoing frame goes through the public BuildFrame, which wraps the
 * payload in the start byte, a big-endian length and a checksum. The private overload first writes
 * the id and then a model part through WriteWrapper. Incoming bytes build up in a locked buffer
 * until ParseDataFromBuffer has a whole valid frame, and ApplyFrame then fills the model part
 * through ReadWrapper. ApplyFrame runs inside that lock, so OnInitialized and OnServiceData
 * handlers run on the caller's thread while the buffer is locked. AutoSamplerModel must be set
 * before the model-based builders are called or any frame is applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
    /// <summary>
    /// Кадры обмена с автосемплером: сборка кадров к устройству и разбор кадров от него в модель.
    /// Кадр: 0xA5, длина данных (2 байта, старший первым), данные, контрольная сумма (младший байт
    /// суммы байтов данных). Первый байт данных - идентификатор кадра.
    /// К устройству: 0x00 опрос, 0x01 запрос инициализации, 0x02 конфигурация, 0x03 метод
    /// (скомпилированные команды), 0x04 команда, 0x05 калибровка, 0x06 диагностика, 0x07 тест.
    /// От устройства: 0x01 инициализация, 0x06 результат диагностики, 0x07 датчики обслуживания,
    /// 0x10 состояние (флаги: бит 0 - занято, бит 1 - метод принят; состояние; ошибка; счётчики
    /// циклов шприца и крана).
    /// </summary>
    public class DataProcessing
    {
        public const byte FrameStart = 0xA5;
        public const byte PingFrameId = 0x00;
        public const byte InitializationFrameId = 0x01;
        public const byte ConfigurationFrameId = 0x02;
        public const byte MethodFrameId = 0x03;
        public const byte CommandFrameId = 0x04;
        public const byte CalibrationFrameId = 0x05;
        public const byte DiagnosticsFrameId = 0x06;
        public const byte TestFrameId = 0x07;
        public const byte StatusFrameId = 0x10;

        private readonly List<byte> _buffer = new List<byte>();
        private bool _isDeviceInitialized;

        public AutoSamplerModel AutoSamplerModel { get; set; }

        public bool IsInternalProtocolbuilder { get; set; }

        /// <summary>
        /// Пришли данные инициализации устройства
        /// </summary>
        public event Action OnInitialized;

        /// <summary>
        /// Пришли данные диагностики или обслуживания (часть модели, которая обновлена)
        /// </summary>
        public event Action<object> OnServiceData;

        public byte[] BuildFrame(List<byte> data)
        {
            // The length counts payload bytes only, high byte first. Example: payload {0x01} gives
            // A5 00 01 01 01, where the last byte is the checksum.
            var frame = new List<byte> { FrameStart, (byte)(data.Count >> 8), (byte)data.Count };
            frame.AddRange(data);
            // The checksum covers only the payload, not the start byte or the length bytes.
            frame.Add(CheckSum(data));
            return frame.ToArray();
        }

        public byte[] InfoRequestFrameBuilder()
        {
            return BuildFrame(new List<byte> { InitializationFrameId });
        }

        public byte[] ConfigurationFrameBuilder()
        {
            return BuildFrame(ConfigurationFrameId, AutoSamplerModel.Configuration);
        }

        public byte[] CommandFrameBuilder(byte command)
        {
            // The enum cast accepts any byte value, even one that has no named CommandId member.
            return BuildFrame(CommandFrameId, new AutoSamplerCommand { Command = (CommandId)command });
        }

        public byte[] CalibrationFrameBuilder(byte[] parameters)
        {
            // Only the first three parameter bytes are used. A shorter array throws
            // IndexOutOfRangeException.
            return BuildFrame(CalibrationFrameId, new AutoSamplerCalibration
            {
                CalibrationStage = parameters[0],
                MotionDirection = parameters[1],
                StepNumber = parameters[2]
            });
        }

        public byte[] DiagnosticsFrameBuilder()
        {
            return BuildFrame(DiagnosticsFrameId, AutoSamplerModel.StartDiagnostics);
        }

        public byte[] TestFrameBuilder(byte[] parameters)
        {
            // The test payload is the id followed by the caller's bytes, copied as they are with
            // no serializer.
            var data = new List<byte> { TestFrameId };
            data.AddRange(parameters);
            return BuildFrame(data);
        }

        /// <summary>
        /// Добавляет принятые байты к буферу, разбирает из него все целые кадры в модель и
        /// возвращает их. Байты до начала кадра и кадры с неверной суммой отбрасываются.
        /// </summary>
        public List<List<byte>> ParseDataFromBuffer(byte[] data)
        {
            var frames = new List<List<byte>>();
            lock (_buffer)
            {
                // Bytes of an incomplete frame stay in the buffer, so a frame split across several
                // reads is joined on a later call.
                _buffer.AddRange(data);
                while (true)
                {
                    // Bytes before the first start byte are noise and are discarded. If no start
                    // byte is present, the whole buffer is cleared.
                    var start = _buffer.IndexOf(FrameStart);
                    if (start < 0)
                    {
                        _buffer.Clear();
                        break;
                    }
                    _buffer.RemoveRange(0, start);
                    if (_buffer.Count < 4)
                        break;
                    // A big-endian length: bytes 00 05 give 5, so the whole frame needs 5 + 4 = 9
                    // bytes (start, two length bytes, payload, checksum).
                    var length = _buffer[1] << 8 | _buffer[2];
                    if (_buffer.Count < length + 4)
                        break;
                    var payload = _buffer.GetRange(3, length);
                    // An empty or bad frame removes only its start byte, so the next pass looks
                    // for the following 0xA5. That byte may lie inside the rejected frame.
                    if (length == 0 || CheckSum(payload) != _buffer[length + 3])
                    {
                        _buffer.RemoveAt(0);
                        continue;
                    }
                    // Returned frames include the start byte, the length bytes and the checksum.
                    frames.Add(_buffer.GetRange(0, length + 4));
                    _buffer.RemoveRange(0, length + 4);
                    ApplyFrame(payload);
                }
            }
            return frames;
        }

        public bool IsDeviceInitialized()
        {
            return _isDeviceInitialized;
        }

        public void ResetDeviceInitialization()
        {
            _isDeviceInitialized = false;
        }

        public string VersionStr()
        {
            var initialization = AutoSamplerModel.Initialization;
            return string.Format("{0}.{1}", initialization.DeviceSoftVersion, initialization.DeviceBoardVersion);
        }

        private void ApplyFrame(List<byte> payload)
        {
            var model = AutoSamplerModel;
            // The stream skips the id byte. The earlier check for a zero length guarantees at
            // least one byte here.
            using (var stream = new MemoryStream(payload.ToArray(), 1, payload.Count - 1))
            {
                var reader = new ReadWrapper(stream);
                // Ids with no case here, such as 0x02, are consumed and ignored.
                switch (payload[0])
                {
                    case InitializationFrameId:
                        model.Initialization.Serialize(reader);
                        // The flag is set before OnInitialized is raised, so handlers already see
                        // IsDeviceInitialized() as true.
                        _isDeviceInitialized = true;
                        OnInitialized?.Invoke();
                        break;
                    case DiagnosticsFrameId:
                        model.DiagnosticResults.Serialize(reader);
                        OnServiceData?.Invoke(model.DiagnosticResults);
                        break;
                    case TestFrameId:
                        model.Service.Serialize(reader);
                        OnServiceData?.Invoke(model.Service);
                        break;
                    case StatusFrameId:
                        // The status layout after the id is flags, state, error and two 4-byte
                        // counters, 11 bytes in all. On a short payload, ReadByte returns -1 for
                        // each missing byte.
                        var flags = stream.ReadByte();
                        model.Status.DeviceState = stream.ReadByte();
                        model.Status.DeviceError = stream.ReadByte();
                        model.Status.DeviceSyringeCycleNumber = (int)stream.ReadUInt32();
                        model.Status.DeviceTapRotationCycleNumber = (int)stream.ReadUInt32();
                        // Example: flags 0x03 sets OperationStatus and OperationFlag to true. With
                        // 0x00, OperationStatus becomes false and OperationFlag keeps its previous
                        // value, because this code only ever sets it to true.
                        model.Status.OperationStatus = (flags & 0x01) != 0;
                        if ((flags & 0x02) != 0)
                            model.Status.OperationFlag = true;
                        break;
                }
            }
        }

        private byte[] BuildFrame(byte id, IBinarySerializable part)
        {
            using (var stream = new MemoryStream())
            {
                stream.WriteByte(id);
                part.Serialize(new WriteWrapper(stream));
                return BuildFrame(stream.ToArray().ToList());
            }
        }

        private static byte CheckSum(IEnumerable<byte> data)
        {
            // Only the low byte of the sum is kept. For example, 0xFF + 0x02 = 0x101 gives 0x01.
            return (byte)data.Sum(b => b);
        }
    }
}
