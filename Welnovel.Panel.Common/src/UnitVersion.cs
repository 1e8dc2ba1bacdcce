/*
 * Describes a unit by name, serial and version strings, serialized as XML attributes and formatted
 * for display.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common
{
    [Serializable]
    public class UnitVersion
    {
        #region Constructor(s)

        public UnitVersion(string name, string serial, string version)
        {
            Name = name;
            Serial = serial;
            Version = version;
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances before it
        /// fills the attributes.
        /// </summary>
        public UnitVersion()
        {
            
        }

        #endregion


        #region Public Properties

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Serial { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            // For name A, serial 7 and version 2 this returns "A sn: 7 fw: 2"; null fields print
            // as empty.
            return string.Format("{0} sn: {1} fw: {2}", Name, Serial, Version);		
        }

        #endregion    
    }
}
