/*
 * Writes objects to files or streams and reads them back in two formats: XML through
 * XmlSerializer, which covers public members, and binary through BinaryFormatter, which also keeps
 * private fields. Each file overload only opens a FileStream, hands it to the matching stream
 * overload and closes the file afterwards. DeepClone reuses the binary format through a memory
 * stream.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Reference.Helpers
{
  public static class Serializer
  {
    #region Serialize to and deserialize from Xml (for public members)

    public static void SerializeToXml(object obj, string filename)
    {
      // Create truncates an existing file; other readers may open it while it is being written.
      using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
      {
        SerializeToXml(obj, stream);
      }
    }

    public static void SerializeToXml(this object obj, Stream stream)
    {
      // The serializer is built for the runtime type of obj, so a null obj throws here.
      var serializer = new XmlSerializer(obj.GetType());
      serializer.Serialize(stream, obj);
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "XmlReader will be disposed by the using statement...")]
    public static T DeserializeFromXml<T>(string filename)
    {
      // ReadWrite sharing lets the file be opened even while another process holds it open for
      // writing.
      using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        return DeserializeFromXml<T>(stream);
      }
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "XmlReader will be disposed by the using statement...")]
    public static T DeserializeFromXml<T>(this Stream stream)
    {
      // With CheckCharacters off, characters that XML does not allow do not stop the read.
      var settings = new XmlReaderSettings { CheckCharacters = false };
      using (var reader = XmlReader.Create(stream, settings))
      {
        var serializer = new XmlSerializer(typeof (T));
        return (T) serializer.Deserialize(reader);
      }
    }

    #endregion

    #region Serialize to and deserialize from raw format (including private fields)
    public static void SerializeToRaw(object obj, string filename)
    {
      using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
      {
        SerializeToRaw(obj, stream);
      }
    }

    public static void SerializeToRaw(object obj, Stream stream)
    {
      // Every object in the graph must be marked serializable, or this throws.
      var formatter = new BinaryFormatter();
      formatter.Serialize(stream, obj);
    }

    public static T DeserializeFromRaw<T>(string filename)
    {
      using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        return DeserializeFromRaw<T>(stream);
      }
    }

    public static T DeserializeFromRaw<T>(Stream stream)
    {
      var formatter = new BinaryFormatter();
      return (T) formatter.Deserialize(stream);
    }

    #endregion

    #region Clone (based on raw format)
    public static T DeepClone<T>(this T original )
    {
      using (var memory = new MemoryStream())
      {
        // The Clone context tells serialization callbacks in the graph that this copy is a clone.
        var formatter = new BinaryFormatter
        {
          Context = new StreamingContext(StreamingContextStates.Clone),
        };
        formatter.Serialize(memory, original);
        // Rewinds to the start; otherwise Deserialize would begin at the end of what was just
        // written and fail.
        memory.Position = 0;
        return (T) formatter.Deserialize(memory);
      }
    }
    #endregion
  }
}
