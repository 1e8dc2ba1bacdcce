using System;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Named task whose Id, Name and Work raise change notifications; assigning a value equal to
    /// the current one raises nothing.
    /// </summary>
    public class PeripheralTask : NotifyPropertyChanged
    {
        #region Declarations

        /// <summary>
        /// Task id.
        /// <para>Идентификатор задачи.</para>
        /// </summary>
        private string _id;

        /// <summary>
        /// Task name.
        /// <para>Имя задачи.</para>
        /// </summary>
        private string _name;

        /// <summary>
        /// Task method/action delegate.
        /// <para>Метод/делегат задачи.</para>
        /// </summary>
        private Action _work;

        #endregion

        #region Properties

        /// <summary>
        /// Task id.
        /// <para>Идентификатор задачи.</para>
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Only this property's own name is raised; no dependent names are passed.
                SetProperty(ref _id, value, "Id");
            }
        }

        /// <summary>
        /// Task name.
        /// <para>Имя задачи.</para>
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value, "Name");
            }
        }

        /// <summary>
        /// Task method/action delegate.
        /// <para>Метод/делегат задачи.</para>
        /// </summary>
        public Action Work
        {
            get
            {
                return _work;
            }
            set
            {
                // Delegates compare by their targets and methods, so assigning an equivalent
                // delegate counts as no change and raises no event.
                SetProperty(ref _work, value, "Work");
            }
        }

        #endregion
    }
}
