using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Точка градуировки: отклик и количество</summary>
    [Serializable]
    [DataContract]
    public struct CalibrationPoint
    {
        /// <summary>Отклик</summary>
        [DataMember]
        public double Response { get; set; }

        /// <summary>Количество</summary>
        [DataMember]
        public double Quantity { get; set; }

        public override string ToString()
        {
            // Response is argument 0 and Quantity is argument 1 of the resource format.
            return string.Format(Properties.Resources.CalibrationPoint_ToString_Responce, Response, Quantity);
        }
    }
}
