using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Welnovel.Panel.Scheduler.Model;

namespace Welnovel.Panel.Scheduler.Helpers
{
    /// <summary>
    /// XML-сериализация планировщика и его элементов. Задачи, групповые и одиночные действия - плагины,
    /// поэтому их типы (из сборок, загруженных менеджерами плагинов, и из этой сборки) передаются сериализатору.
    /// </summary>
    public static class SchedulerSerializer
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> Serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        private static XmlSerializer GetSerializer(Type type)
        {
            return Serializers.GetOrAdd(type, t => new XmlSerializer(t, GetElementTypes()));
        }

        private static Type[] GetElementTypes()
        {
            // Task and group action plugins come from the plugin managers; single actions stand in this assembly.
            return TaskPluginManager.Instance.Plugins.Select(p => p.GetType())
                .Concat(GroupActionsPluginManager.Instance.Plugins.Select(p => p.GetType()))
                .Concat(typeof(SchedulerSerializer).Assembly.GetExportedTypes()
                    .Where(t => !t.IsAbstract && typeof(SchedulerSingleAction).IsAssignableFrom(t)))
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// XML объекта под типом, которым он передан, чтобы Deserialize этого типа прочитал его
        /// (задача, переданная как SchedulerTask, пишется как SchedulerTask с xsi:type).
        /// </summary>
        public static string Serialize<T>(T source)
        {
            var builder = new StringBuilder();
            using (var writer = new StringWriter(builder))
            {
                GetSerializer(typeof(T)).Serialize(writer, source);
            }
            return builder.ToString();
        }

        public static void Serialize<T>(T source, Stream stream)
        {
            GetSerializer(typeof(T)).Serialize(stream, source);
        }

        public static void Serialize<T>(T source, string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                Serialize(source, stream);
            }
        }

        /// <summary>
        /// Объект из XML-строки; пустая строка дает новый объект.
        /// </summary>
        public static T Deserialize<T>(string source)
        {
            if (string.IsNullOrEmpty(source))
                return typeof(T).IsAbstract ? default(T) : Activator.CreateInstance<T>();
            using (var reader = new StringReader(source))
            {
                return (T)GetSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static T Deserialize<T>(Stream stream)
        {
            return (T)GetSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>
        /// Объект из XML-файла.
        /// </summary>
        public static T DeserializeF<T>(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return Deserialize<T>(stream);
            }
        }
    }
}
