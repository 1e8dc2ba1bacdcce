/*
 * One journal record holds the changed object's name, the operation, a timestamp, the user and the
 * list of changed properties. Each setter raises a change notification through Item.SetProperty.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Запись журнала</summary>
    [Serializable]
    [DataContract]
    public class LogEntry : Item
    {
        [DataMember]
        private string _name;

        /// <summary>Имя изменённого объекта</summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, "Name"); }
        }
        
        [DataMember]
        private LogOperation _operation;

        /// <summary>Операции над объектом</summary>
        public LogOperation Operation
        {
            get { return _operation; }
            set { SetProperty(ref _operation, value, "Operation"); }
        }

        /// <summary>
        /// Defaults to the creation time. This initializer bypasses the setter, so the value keeps
        /// its Local kind until DateTime is assigned.
        /// </summary>
        [DataMember]
        private DateTime _dateTime = DateTime.Now;

        /// <summary>Отметка времени</summary>
        public DateTime DateTime
        {
            get { return _dateTime; }
            // A Local value loses its kind but keeps its clock reading, so 10:00 Local is stored
            // as 10:00 Unspecified; Utc and Unspecified values pass through unchanged.
            set { SetProperty(ref _dateTime, value.Kind == DateTimeKind.Local ? DateTime.SpecifyKind(value, DateTimeKind.Unspecified) : value, "DateTime"); }
        }
        
        [DataMember]
        private string _user;

        /// <summary>Учётная запись Windows, под которой запущен процесс изменения объекта</summary>
        public string User
        {
            get { return _user; }
            set { SetProperty(ref _user, value, "User"); }
        }        

        [DataMember]
        private LogProperties _properties;

        /// <summary>Изменённые свойства объекта</summary>
        public LogProperties Properties
        {
            // Never returns null: the list is created on first read and adopted without
            // notification, and assigning null stores a new empty list.
            get { return _properties ?? (_properties = SetProperty(new LogProperties())); }
            set { SetProperty(ref _properties, value ?? new LogProperties(), "Properties"); }
        }
    }
}
