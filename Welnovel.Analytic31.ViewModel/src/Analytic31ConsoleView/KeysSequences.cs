// Analytic31ConsoleView: the service console window of Analytic 3.1 (its own assembly is not in the first
// commit). Key sequences typed anywhere in the program and the actions they start.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Analytic31ConsoleView
{
    /// <summary>
    /// Watches the keys of its KeyboardHook; when the last keys pressed are one of the added sequences,
    /// that sequence's action is called with its tag.
    /// </summary>
    public class KeysSequences
    {
        private class Sequence
        {
            public object Tag;
            public Keys[] Keys;
            public Action<object> Action;
        }

        private readonly List<Sequence> _sequences = new List<Sequence>();
        private readonly List<Keys> _typed = new List<Keys>();

        public KeysSequences() : this(new KeyboardHook())
        {
            KeyboardHook.Install();
        }

        public KeysSequences(KeyboardHook keyboardHook)
        {
            KeyboardHook = keyboardHook;
            KeyboardHook.OnKey += (sender, keyInfo) => OnKey((Keys)keyInfo.vkCode);
        }

        public KeyboardHook KeyboardHook { get; private set; }

        public void AddSequence(object tag, Keys[] keys, Action<object> action)
        {
            _sequences.Add(new Sequence { Tag = tag, Keys = keys, Action = action });
        }

        public void OnKey(Keys key)
        {
            _typed.Add(key);
            var longest = _sequences.Select(a => a.Keys.Length).DefaultIfEmpty().Max();
            if (_typed.Count > longest)
                _typed.RemoveRange(0, _typed.Count - longest);
            foreach (var sequence in _sequences)
            {
                if (_typed.Count < sequence.Keys.Length ||
                    !_typed.Skip(_typed.Count - sequence.Keys.Length).SequenceEqual(sequence.Keys))
                    continue;
                _typed.Clear();
                sequence.Action(sequence.Tag);
                return;
            }
        }
    }
}
