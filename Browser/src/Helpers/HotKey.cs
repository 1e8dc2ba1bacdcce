using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Input;
using System.Windows.Interop;

namespace Browser.Helpers
{
    /// <summary>
    /// Глобальная горячая клавиша (RegisterHotKey); нажатие вызывает OnHotKeyPress.
    /// </summary>
    [Serializable]
    public class HotKey : INotifyPropertyChanged, ISerializable
    {
        public HotKey(Key key, ModifierKeys modifiers, bool enabled)
        {
            Key = key;
            Modifiers = modifiers;
            Enabled = enabled;
        }

        /// <summary>
        /// Deserialization constructor. Its names have to match those written in GetObjectData.
        /// </summary>
        protected HotKey(SerializationInfo info, StreamingContext context)
        {
            Key = (Key)info.GetValue("Key", typeof(Key));
            Modifiers = (ModifierKeys)info.GetValue("Modifiers", typeof(ModifierKeys));
            Enabled = info.GetBoolean("Enabled");
        }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }

        /// <summary>
        /// Can be toggled without registering again; while it is false the host ignores presses.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Override this to react to the key.
        /// </summary>
        protected virtual void OnHotKeyPress()
        {
        }

        internal void RaiseOnHotKeyPressed()
        {
            OnHotKeyPress();
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Key", Key, typeof(Key));
            info.AddValue("Modifiers", Modifiers, typeof(ModifierKeys));
            info.AddValue("Enabled", Enabled);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Регистрирует горячие клавиши для окна и получает их сообщения WM_HOTKEY.
    /// </summary>
    public class HotKeyHost
    {
        private const int WmHotKey = 0x0312;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        private readonly HwndSource _source;
        private readonly Dictionary<int, HotKey> _hotKeys = new Dictionary<int, HotKey>();

        public HotKeyHost(HwndSource source)
        {
            _source = source;
            // The hook has to be in place before any key is registered, so that WM_HOTKEY reaches
            // WndProc.
            _source.AddHook(WndProc);
        }

        public void AddHotKey(HotKey hotKey)
        {
            // Ids run 1, 2, 3 in the order keys are added and stay unique because keys are never
            // removed.
            var id = _hotKeys.Count + 1;
            // The ModifierKeys values (Alt 1, Control 2, Shift 4, Windows 8) equal the MOD_ flags,
            // so a plain cast is enough.
            if (!RegisterHotKey(_source.Handle, id, (uint)hotKey.Modifiers, (uint)KeyInterop.VirtualKeyFromKey(hotKey.Key)))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            _hotKeys.Add(id, hotKey);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            HotKey hotKey;
            // wParam carries the id given to RegisterHotKey.
            if (msg == WmHotKey && _hotKeys.TryGetValue(wParam.ToInt32(), out hotKey) && hotKey.Enabled)
            {
                hotKey.RaiseOnHotKeyPressed();
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
