/*
 * Record of one changed property, with its old and new values held as strings and its name serving
 * as its identity.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Свойство записи журнала</summary>
    [Serializable]
    [DataContract]
    public class LogProperty : Item, IIdItem
    {
        /// <summary>
        /// Because the name is the Id, the inherited IdItems indexers and AddOrSet in LogProperties
        /// look items up by property name; a null Name gives a null Id.
        /// </summary>
        string IIdItem.Id { get { return Name; } }

        [DataMember]
        private string _name;

        /// <summary>Имя свойства</summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, "Name"); }
        }
        
        [DataMember]
        private string _oldValue;

        /// <summary>Старое значение</summary>
        public string OldValue
        {
            get { return _oldValue; }
            set { SetProperty(ref _oldValue, value, "OldValue"); }
        }
        
        [DataMember]
        private string _newValue;

        /// <summary>Новое значение</summary>
        public string NewValue
        {
            get { return _newValue; }
            set { SetProperty(ref _newValue, value, "NewValue"); }
        }
    }
}
