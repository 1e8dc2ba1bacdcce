/*
 * Deep-copies an object graph by binary-serializing it into a memory stream and deserializing it
 * back, so every type in the graph must be marked serializable.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Copy helper
    /// </summary>
    internal static class CopyHelper
    {
        /// <summary>
        /// Deep copy function
        /// </summary>
        /// <typeparam name="T">Class type</typeparam>
        /// <param name="original">Source</param>
        public static T DeepClone<T>(this T original)
        {
            using (var stream = new MemoryStream())
            {
                // The Clone context state is passed to serialization callbacks of the copied
                // types.
                var formatter = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };
                formatter.Serialize(stream, original);

                // Rewinds after writing so that deserialization starts at the first byte.
                stream.Position = 0;

                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
