/*
 * Deep-copies an object by binary-serializing it into a memory stream and deserializing it back;
 * the whole object graph must be serializable, or Serialize throws.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Welnovel.VirtualChromatograph.Common.Helpers
{
	public static class Serializer
	{
		public static T DeepClone<T>(this T original)
		{
			using (var ms = new MemoryStream())
			{
				var bf = new BinaryFormatter
				{
					Context = new StreamingContext(StreamingContextStates.Clone)
				};

				bf.Serialize(ms, original);
				ms.Position = 0;
				return (T) bf.Deserialize(ms);
			}
		}
	}
}
