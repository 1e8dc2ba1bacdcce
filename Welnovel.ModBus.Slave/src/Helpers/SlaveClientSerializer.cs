/*
 * Saves and restores a SlaveClient as XML, and loads a saved client into an existing one. The
 * serializer is built once with every concrete ModBusParam type that TypesCollector finds, so
 * derived parameter types in the register caches can round-trip. Load deserializes, disconnects
 * the loaded copy, and then moves its device number, enabled flag and register lists into the
 * target.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.ModBus.Slave.Helpers
{
    public static class SlaveClientSerializer
    {
        /// <summary>
        /// Filled when the class is first used, by scanning assemblies on disk, so the first
        /// serialization call pays for that scan.
        /// </summary>
        public static readonly System.Type[] ParamTypes = TypesCollector.GetTypes<ModBusParam>();

        private static readonly XmlSerializer Serializer =
            new XmlSerializer(typeof(SlaveClient), ParamTypes);

        /// <summary>
        /// With character checking off, the reader does not reject characters outside the legal XML
        /// range.
        /// </summary>
        private static readonly XmlReaderSettings ReaderSettings =
            new XmlReaderSettings
            {
                CheckCharacters = false
            };

        public static void Serialize(this SlaveClient client, Stream stream)
        {
            client.Serialize();
            Serializer.Serialize(stream, client);
        }

        public static SlaveClient Deserialize(Stream stream)
        {
            try
            {
                // Rewinds the stream so that reading starts from its beginning, which needs a
                // seekable stream.
                stream.Position = 0;
                using (var reader = XmlReader.Create(stream, ReaderSettings))
                    return (SlaveClient) Serializer.Deserialize(reader);
            }
            catch
            {
                // Any failure, such as malformed XML or a stream that cannot seek, yields a new
                // default client instead of an exception.
                return new SlaveClient();
            }
        }

        /// <summary>
        /// Сериализация в строку
        /// </summary>
        public static string Serialize(this SlaveClient client)
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, client);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Десериализация из строки
        /// </summary>
        public static SlaveClient Deserialize(string source)
        {
            // A null or empty string gives a default client. Unlike the stream overload, malformed
            // XML here throws.
            if (string.IsNullOrEmpty(source)) return new SlaveClient();
            using (TextReader stringReader = new StringReader(source))
            using (var reader = XmlReader.Create(stringReader, ReaderSettings))
                return (SlaveClient) Serializer.Deserialize(reader);
        }

        /// <summary>
        /// Загрузка файла
        /// </summary>
        public static void Load(this SlaveClient client, Stream stream)
        {
            var loaded = Deserialize(stream);
            // The loaded copy is disconnected before its contents are taken over.
            loaded.Disconnect();
            CopySettings(loaded, client);
        }

        /// <summary>
        /// Загрузка из строки
        /// </summary>
        public static void Load(this SlaveClient client, string source)
        {
            var loaded = Deserialize(source);
            loaded.Disconnect();
            CopySettings(loaded, client);
        }

        private static void CopySettings(this SlaveClient source, SlaveClient target)
        {
            target.Settings.DeviceNumber = source.Settings.DeviceNumber;
            target.Settings.IsEnabled = source.Settings.IsEnabled;

            // The holding registers are snapshotted because they are removed inside the loop. Each
            // removed register is disposed, and the first failure stops the clearing.
            target.Cache.HoldingRegisters.ToArray()
                .ProcessAll(r =>
                {
                    target.Cache.HoldingRegisters.Remove(r);
                    r.Dispose();
                });

            // The register objects are moved, not cloned, so the target now holds the same
            // instances that were deserialized.
            source.Cache.HoldingRegisters
                .ProcessAll(r => target.Cache.HoldingRegisters.Add(r));

            // Input registers are cleared and refilled in the same way as holding registers.
            target.Cache.InputRegisters.ToArray()
                .ProcessAll(r =>
                {
                    target.Cache.InputRegisters.Remove(r);
                    r.Dispose();
                });
            source.Cache.InputRegisters
                .ProcessAll(r => target.Cache.InputRegisters.Add(r));
        }
    }
}
