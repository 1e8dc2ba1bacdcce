/*
 * Keeps a saved view for each chart key, holding only Range and Minimum, plus one routed command.
 * It turns them into a versioned byte array and back. Write lays out the version, the entry count,
 * each key with its Range and Minimum, the command name, and then any extra data from the caller's
 * callback; Read expects exactly this order. Update copies a saved entry onto a live view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Welnovel.UI.Chart
{
    internal class PlotViewState
    {
        /// <summary>
        /// Read discards data whose leading number differs from this and leaves the state empty.
        /// </summary>
        const Int32 Version = 2;

        readonly Dictionary<string, View> _views = new Dictionary<string, View>();
        public RoutedCommand Command;

        public void Clear()
        {
            _views.Clear();
            Command = null;
        }

        public void Add(string key, View view)
        {
            // A null key is stored as the empty string, so null and "" share one entry; a repeated
            // key replaces the earlier view.
            _views[key ?? string.Empty] = view;
        }

        public bool Update(string key, View view)
        {
            View data;
            if (!_views.TryGetValue(key ?? string.Empty, out data))
            {
                // A missing entry leaves the view untouched and, unless a command is already set,
                // selects ViewAll.
                if (Command == null)
                {
                    Command = ChartCommands.ViewAll;
                }
                return false;
            }
            view.BeginInit();
            view.Range = data.Range;
            view.Minimum = data.Minimum;
            view.EndInit();
            return true;
        }

        public void Read(byte[] bytes, Action<BinaryReader> reader = null)
        {
            // Read always starts from an empty state, so null bytes or a version mismatch give no
            // views and no command.
            Clear();
            if (bytes == null)
            {
                return;
            }
            using (var stream = new BinaryReader(new MemoryStream(bytes, false)))
            {
                // On a version mismatch the reader callback is not called.
                if (stream.ReadInt32() != Version) return;
                int count = stream.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    Add(stream.ReadString(), new View
                    {
                        Range = stream.ReadDouble(), Minimum = stream.ReadDouble()
                    });
                }
                string commandName = stream.ReadString();
                // The command is matched by Name among ChartCommands.AsArray(); a name with no
                // match leaves Command null.
                Command = ChartCommands.AsArray()
                    .FirstOrDefault(command => command.Name == commandName);
                if(reader != null) reader(stream);
            }
        }

        public byte[] Write(Action<BinaryWriter> writer = null)
        {
            using (var stream = new MemoryStream())
            {
                using (var binaryWriter = new BinaryWriter(stream))
                {
                    binaryWriter.Write(Version);
                    binaryWriter.Write(_views.Count);
                    foreach (var view in _views)
                    {
                        binaryWriter.Write(view.Key);
                        binaryWriter.Write(view.Value.Range);
                        binaryWriter.Write(view.Value.Minimum);
                    }
                    // A missing command or name is written as an empty string, so Read always
                    // finds a string at this position.
                    binaryWriter.Write(Command == null ? string.Empty : Command.Name ?? string.Empty);
                    if (writer != null) writer(binaryWriter);
                    binaryWriter.Flush();
                    return stream.ToArray();
                }
            }
        }
    }
}
