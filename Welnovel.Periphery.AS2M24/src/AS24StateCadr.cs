using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M24{
    /// <summary>
    /// Кадр состояния дозатора.
    /// </summary>
    public class AS24StateCadr : Cadr {
        /// <summary>
        /// Конструктор кадра состояния дозатора.
        /// </summary>
        public AS24StateCadr() {
            // The field order here is the frame layout: identifier, state, pause/ready/error,
            // configuration number.
            Add(new ByteParameter(AS24State.Id));
            Add(new ByteParameter(AS24State.State));
            Add(new ByteParameter(AS24State.PauseReadyError));
            Add(new ByteParameter(AS24State.ConfigNum));
            CreateWorkArray();
            SetValue(AS24State.Id, 4);
        }

        /// <summary>
        /// Признак занятости.
        /// </summary>
        public bool IsBusy {
            // Bit 7 of the state byte is the busy flag. Any value of 0x80 or more means busy.
            get { return GetByte(AS24State.State) > 0x7F; }
        }
        /// <summary>
        /// Номер состояния.
        /// </summary>
        public byte State {
            // Bits 0 to 6 hold the state number, so a raw byte of 0x85 gives state 5 with busy
            // set.
            get { return (byte)(GetByte(AS24State.State) & 0x7F); }
        }
        /// <summary>
        /// Пользовательский метод для заполнения байта состояния.
        /// </summary>
        /// <param name="isBussy">Признак занятости.</param>
        /// <param name="state">Номер состояния.</param>
        public void SetState(bool isBussy, int state) {
            // A state above 127 is masked to its low seven bits, so 130 is stored as 2 and never
            // sets the busy bit.
            SetValue(AS24State.State, (byte)((isBussy ? 0x80 : 0) + (0x7F & state)));
        }
        /// <summary>
        /// Признак паузы.
        /// </summary>
        public bool PauseFlag {
            // Bit 7 is pause, bit 6 is ready, and bits 0 to 5 hold the error number.
            get { return GetByte(AS24State.PauseReadyError) > 0x7F; }
        }
        /// <summary>
        /// Признак активации.
        /// </summary>
        public bool ReadyFlag {
            get { return (GetByte(AS24State.PauseReadyError) & 0x40) > 0; }
        }
        /// <summary>
        /// Номер ошибки.
        /// </summary>
        public AS24StateError Error {
            // Only six bits are kept, so error numbers range from 0 to 63.
            get { return (AS24StateError)(GetByte(AS24State.PauseReadyError) & 0x3F); }
        }
        /// <summary>
        /// Пользовательский метод для заполнения ошибки(битового набора).
        /// </summary>
        /// <param name="isPause">Признак паузы.</param>
        /// <param name="isReady">Признак активации.</param>
        /// <param name="error">Номер ошибки.</param>
        public void SetPauseAndError(bool isPause, bool isReady, AS24StateError error) {
            // The error is masked to six bits, so an error value of 0x41 is stored as 1 and never
            // disturbs the pause or ready bits.
            SetByte(AS24State.PauseReadyError, (byte) ((isPause ? 0x80 : 0) + (isReady ? 0x40 : 0) + (0x3F & (byte) error)));
        }
        /// <summary>
        /// Номер конфигурации (шприц-автосемплер).
        /// </summary>
        public byte ConfigNum {
            get { return GetByte(AS24State.ConfigNum); }
            set { SetByte(AS24State.ConfigNum, value); }
        }
    }
}
