using System;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// Объект, описывающий устройство, в которое входит параметр.
    /// </summary>
    [Serializable]
    public class DeviceInfo : NotifyPropertyChanged
    {
        /// <summary>
        /// Имя устройства.
        /// </summary>
        private string _name;

        /// <summary>
        /// Категория устройства.
        /// </summary>
        private readonly DeviceCategory _category;

        /// <summary>
        /// Коментарий.
        /// </summary>
        private string _comment;

        /// <summary>
        /// Получает или задает имя устройства.
        /// </summary>
        /// <value>Имя устройства.</value>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, "Name"); }
        }

        /// <summary>
        /// Получает категорию устройства.
        /// </summary>
        /// <value>Категория устройства.</value>
        public DeviceCategory Category { get { return _category; } }

        /// <summary>
        /// Получает или задает коментарий.
        /// </summary>
        /// <value>Коментарий.</value>
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, "Comment"); }
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DeviceInfo"/>.
        /// </summary>
        /// <param name="name">Имя устройства.</param>
        /// <param name="category">Категория устройства.</param>
        /// <param name="comment">Коментарий.</param>
        public DeviceInfo(string name, DeviceCategory category,  string comment = null)
        {
            // Fields are assigned directly, so no change notifications fire during construction.
            _name = name;
            _category = category;
            _comment = comment;
        }
    }
}

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// A device shown as a group of params (set as Param.Tag); its name heads the group.
    /// </summary>
    public interface IDeviceInfo
    {
        string Name { get; }
    }
}
