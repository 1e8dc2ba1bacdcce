/*
 * Deep-copies an object graph by serializing it with BinaryFormatter into memory and deserializing
 * it back, so every object in the graph must be serializable.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Welnovel.Panel.UI.Common.Helpers
{
	public static class Serializer
	{
		public static T DeepClone<T>(this T original)
		{
			using (var memory = new MemoryStream())
			{
				var formatter = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };

				formatter.Serialize(memory, original);
				memory.Position = 0;

				return (T)formatter.Deserialize(memory);
			}
		}
	}
}
