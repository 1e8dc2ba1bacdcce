/*
 * Converts objects to and from UTF-8 JSON text with DataContractJsonSerializer, as extension
 * methods on strings and on any object. Reading never lets a parse failure escape and yields a
 * freshly constructed T instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
namespace Welnovel.Periphery.ASCommon.Helpers
{
    public static class UiSerializer
    {
        public static T FromJSONString<T>(this string source)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(source)))
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));

                    return (T)ser.ReadObject(ms);
                }
            }
            catch (Exception) 
            {

                // Any failure, including null or malformed input, falls back to a T built by its
                // public parameterless constructor; this call throws for a T without one.
                return (T)Activator.CreateInstance(typeof(T));
                    
            }
            
        }

        /// <summary>
        /// Сериализует указанный объект
        /// </summary>
        /// <typeparam name="T">Тип сериализуемого объекта</typeparam>
        /// <param name="source">Сериализуемый объект</param>
        /// <returns>Строка, в которую можно сохранить объект</returns>
        public static string ToJSONString<T>(this T source)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                ser.WriteObject(ms, source);

                var bytes = ms.ToArray();
                // The bytes are decoded as UTF-8, the encoding the serializer writes to a stream.
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);

            }
        }
    }
}
