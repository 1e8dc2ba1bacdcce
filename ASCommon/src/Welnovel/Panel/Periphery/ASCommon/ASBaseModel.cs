/*
 * Base for a saved sequence model that turns itself into a single string and back. ToBase64String
 * first asks the subclass to fill a key/value dictionary and, when SaveToDic returns true, writes
 * it as XML of E entries. Only when SaveToDic returns false does it fall back to the subclass's
 * binary Save, encoded as Base64. LoadFromBase64String mirrors this: it tries to read the text as
 * that XML and passes the dictionary to LoadFromDic, and if the XML cannot be parsed it decodes
 * Base64 and calls Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Welnovel.Panel.Periphery.Common;
using System.Xml.Serialization;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public abstract class ASBaseModel<T> : BasePropertyChanged where T : ASStage
    {
        private const string FileName = @"F:\Panel.xml";
        public abstract ASMethod<T> GetCurrentMethod();

        public abstract int GetCountAnalyses();

        /// <summary>
        /// Identity that subclasses write into saved data and check on load; only the constructor
        /// sets it.
        /// </summary>
        protected string Guid { get; private set; }

        protected ASBaseModel(string guid)
        {
            Guid = guid;
        }

        /// <summary>
        /// Returns XML text whenever SaveToDic returns true; Base64 of the binary stream is
        /// produced only when it returns false.
        /// </summary>
        public string ToBase64String()
        {
            Dictionary<string, object> res = new Dictionary<string, object>();
            if (SaveToDic(res))
            {
                return SaveDicToString(res);
            }
            using (var ss = new MemoryStream())
            {
                Save(ss);
                ss.Position = 0;
                return Convert.ToBase64String(ss.ToArray());
            }
        }
        
        /// <summary>
        /// Returns false for null or empty input and for any exception. Otherwise the XML path
        /// returns the result of LoadFromDic, and the binary path returns true once Load finishes
        /// without throwing.
        /// </summary>
        public bool LoadFromBase64String(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }

                Dictionary<string, object> res = new Dictionary<string, object>();
                // Base64 text has no root element, so deserialization throws inside
                // LoadDicFromString, which reports false and sends the value on to the binary
                // path.
                if (LoadDicFromString(res, value))
                {
                    return LoadFromDic(res);
                }

                using (var stream = new MemoryStream(Convert.FromBase64String(value)))
                {
                    Load(stream);
                }

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        void SaveDicToFile(Dictionary<string, object> dic, string fileName)
        {
            var xmlSerializer = new XmlSerializer(typeof(List<E>));
            List<E> list = dic.Select(storedValue => new E(storedValue.Key, storedValue.Value)).ToList();

            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                xmlSerializer.Serialize(file, list); // Запись в файл  
            }
        }

        /// <summary>
        /// Entries follow the dictionary's enumeration order; LoadDicFromString rebuilds the
        /// dictionary by key, so order does not matter on load.
        /// </summary>
        string SaveDicToString(Dictionary<string, object> dic)
        {
            var xmlSerializer = new XmlSerializer(typeof(List<E>));
            List<E> list = dic.Select(storedValue => new E(storedValue.Key, storedValue.Value)).ToList();
            var builder = new StringBuilder();
            var writer = new StringWriter(builder);
            xmlSerializer.Serialize(writer, list);
            return builder.ToString();

        }

        bool LoadDicFromFile(Dictionary<string, object> dic, string fileName)
        {
            var xmlSerializer = new XmlSerializer(typeof(List<E>));
            using (var file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var list = xmlSerializer.Deserialize(file) as List<E>;
                if (list != null)
                {
                    foreach (var storedValue in list)
                    {
                        dic[storedValue.K] = storedValue.V;
                    }
                }
            }
            return true;

        }

        /// <summary>
        /// Copies every deserialized entry into dic, with a later duplicate key overwriting an
        /// earlier one. A parse failure yields false instead of an exception, and a null list
        /// leaves dic untouched but still returns true.
        /// </summary>
        bool LoadDicFromString(Dictionary<string, object> dic, string value)
        {
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(List<E>));
                var reader = new StringReader(value);

                var list = xmlSerializer.Deserialize(reader) as List<E>;
                if (list != null)
                {
                    foreach (var storedValue in list)
                    {
                        dic[storedValue.K] = storedValue.V;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }        

        public abstract bool LoadFromDic(Dictionary<string, object> dic);

        public abstract bool SaveToDic(Dictionary<string, object> dic);

        public abstract bool Save(Stream stream);

        public abstract bool Load(Stream stream);

        public abstract IEnumerable<ISample> GetSamples();

        public virtual void ResetAllVialsState(bool interrupt)
        {

        }
    }
    
    /// <summary>
    /// Key/value pair in the XML form of the dictionary; XmlSerializer needs the public
    /// parameterless constructor below to recreate entries.
    /// </summary>
    [Serializable]
    public class E
    {
        public string K { get; set; }

        public object V { get; set; }  

        public E(string key, object value)
        {
            K = key;
            V = value;
        }

        public E()
        {

        }
    }
}
