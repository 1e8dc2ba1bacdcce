/*
 * Converts objects to and from XML with an XmlSerializer taken from XmlSerializerCache for the
 * static type T and any extra types. The writers target a stream, a byte array, a file or a
 * string, and the byte-array and file writers go through SerializeToStream. The file, Base64 and
 * byte-array readers all go through DeserializeFromStream, and the string reader does the same
 * work over a StringReader. Every reader turns character checking off. Separate helpers swap null
 * characters for a private-use character and back, and strip characters that XML does not allow.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public static class Serializer
    {
        /// <summary>
        /// A private-use character that XML accepts, unlike '\0', so it can stand in for nulls
        /// inside serialized text.
        /// </summary>
        const char XmlNullReplacement = '\uE000';

        /// <summary>
        ///     Сериализация объекта с заполнением потока
        /// </summary>
        public static void SerializeToStream<T>(this T source, Stream stream, Type[] extraTypes = null)
        {
            if (stream == null)
                stream = new MemoryStream();
            // The serializer is built for typeof(T), not for the runtime type, so a derived object
            // passed as its base type needs the derived class listed in extraTypes.
            var serializer = XmlSerializerCache.GetSerializer(typeof (T), extraTypes);
            serializer.Serialize(stream, source);
            // Flushes but does not close, so the caller keeps ownership of the stream.
            stream.Flush();
        }

        /// <summary>
        ///     Сериализация объекта в массив байтов
        /// </summary>
        public static byte[] SerializeToByteArray<T>(this T source)
        {
            using (var memoryStream = new MemoryStream())
            {
                // No extra types are passed on this path.
                source.SerializeToStream(memoryStream);
                var array = new byte[memoryStream.Length];
                // Writing left the position at the end, so without rewinding Read would copy
                // nothing.
                memoryStream.Position = 0;
                memoryStream.Read(array, 0, array.Length);
                return array;
            }
        }

        /// <summary>
        ///     Сериализация в файл
        /// </summary>
        public static void SerializeToFile<T>(this T source, string fileaName, Type[] extraTypes = null)
        {
            // FileShare.Read lets others open the file for reading while it is being written.
            using (FileStream fs = new FileStream(fileaName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                fs.SetLength(0);
                source.SerializeToStream(fs, extraTypes);
            }
        }

        /// <summary>
        ///     Сериализация в строку
        /// </summary>
        public static string SerializeToStrig<T>(this T source, Type[] extraTypes = null)
        {
            using (StringWriter writer = new StringWriter())
            {
                var serializer = XmlSerializerCache.GetSerializer(typeof (T), extraTypes);
                serializer.Serialize(writer, source);
                return writer.ToString();
            }
        }

        public static string EscapeXmlNulls(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return text.Replace('\0', XmlNullReplacement);
        }

        public static string UnescapeXmlNulls(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return text.Replace(XmlNullReplacement, '\0');
        }

        public static string CleanXmlText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            // Despite its name, this flag stays true only while every character checked so far is
            // valid XML text.
            bool asciiInvalid = true;

            for (int index = 0; asciiInvalid && index < text.Length; index++)
            {
                asciiInvalid = IsXmlText(text, index); // Handles surrogate if needed
            }

            // When no character failed, the original string is returned without copying.
            if (asciiInvalid)
                return text;

            StringBuilder result = new StringBuilder(text.Length);

            for (int i = 0; i < text.Length; i++)
            {
                if (IsXmlText(text, i))
                    result.Append(text[i]);
            }

            return result.ToString();
        }
        static bool IsXmlText(string text, int index)
        {
            char c = text[index];

            // IsXmlChar rejects surrogate halves, so those are judged together with their
            // neighbour below.
            if (XmlConvert.IsXmlChar(c))
                return true;

            // High surrogate followed by low
            if (char.IsHighSurrogate(c)
                && index + 1 < text.Length
                && char.IsLowSurrogate(text[index + 1]))
            {
                return XmlConvert.IsXmlSurrogatePair(text[index + 1], c);
            }

            // Low surrogate preceded by high
            return char.IsLowSurrogate(c)
                   && index > 0
                   && char.IsHighSurrogate(text[index - 1])
                   && XmlConvert.IsXmlSurrogatePair(c, text[index - 1]);
        }

        /// <summary>
        ///     Десериализация из потока c заполнением объекта.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        /// <param name="stream">Источник данных.</param>
        /// <param name="extraTypes">Дополнительные типы.</param>
        /// <returns>Объект указанного типа, содержащий десериализованные данные.</returns>
        public static T DeserializeFromStream<T>(Stream stream, Type[] extraTypes = null)
        {
            XmlSerializer serializer = XmlSerializerCache.GetSerializer(typeof (T), extraTypes);
            // With CheckCharacters off, characters outside the legal XML range are read instead of
            // throwing. By default the reader leaves the caller's stream open.
            using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings {CheckCharacters = false}))
            {
                return (T) serializer.Deserialize(reader);
            }
        }
        /// <summary>
        ///     Десериализация из файла
        /// </summary>
        public static T DeserializeFromFile<T>(string fileName, Type[] extraTypes = null)
        {
            // FileShare.ReadWrite allows reading a file that another process still has open for
            // writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromStream<T>(fs, extraTypes);

        }
        /// <summary>
        ///     Десериализация из строк
        /// </summary>
        public static T DeserializeFromString<T>(string source, Type[] extraTypes = null)
        {
            // Null or empty input yields default(T), which is null for reference types, instead of
            // an error.
            if (string.IsNullOrEmpty(source))
                return default(T);
            using (StringReader sr = new StringReader(source))
            using (XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings { CheckCharacters = false }))
            {
                XmlSerializer serializer = XmlSerializerCache.GetSerializer(typeof(T), extraTypes);
                return (T) serializer.Deserialize(reader);
            }
        }

        /// <summary>
        ///     Десериализация из Base64
        /// </summary>
        public static T DeserializeFromBase64String<T>(string source, Type[] extraTypes = null)
        {
            // Extra types are passed on to the stream reader.
            if (string.IsNullOrEmpty(source))
                return default(T);
            // Invalid Base64 throws FormatException from Convert before any XML is read.
            using (var memoryStream = new MemoryStream(Convert.FromBase64String(source)))
                return DeserializeFromStream<T>(memoryStream, extraTypes);
        }
        /// <summary>
        ///     Десериализация из массив
        /// </summary>
        public static T DeserializeFromByteArray<T>(this byte[] source)
        {
            // No extra types can be given on this path, and a null array throws from the
            // MemoryStream constructor.
            using (var memoryStream = new MemoryStream(source))
                return DeserializeFromStream<T>(memoryStream);
        }
    }
}
