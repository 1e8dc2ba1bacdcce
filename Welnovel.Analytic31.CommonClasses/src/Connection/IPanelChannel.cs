using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.Connection
{
    /// <summary>
    /// One panel channel: its description, the channel model or 3D data, and refresh of its data.
    /// </summary>
    public interface IPanelChannel
    {
        /// <summary>
        /// имя канала
        /// </summary>
        string Name { get; }
        /// <summary>
        /// идентификатор канала
        /// </summary>
        string Id { get; }
        /// <summary>
        /// единицы измерения
        /// </summary>
        string Units { get; }
        /// <summary>
        /// максимальная частота записи
        /// </summary>
        double Frequency { get; }
        /// <summary>
        /// емкость канала для данных
        /// </summary>
        int Capacity { get; }
        /// <summary>
        /// является ли канал интегрируемым
        /// </summary>
        bool IsIntegrable { get; }
        /// <summary>
        /// модель канала
        /// </summary>
        Channel Channel { get; }
        /// <summary>
        /// данные 3D-канала
        /// </summary>
        FixChannel3D Channel3D { get; }
        /// <summary>
        /// обновляет модель канала
        /// </summary>
        void UpdateChannel(Channel channel);
        /// <summary>
        /// инициализация класса модели канала
        /// </summary>
        void Init(Channel channel);
        /// <summary>
        /// инициализация класса 3d модели канала
        /// </summary>
        void Init(FixChannel3D channel3D, DataType dataType);
        /// <summary>
        /// параметры данных 3D-канала
        /// </summary>
        object Channel3DParams { get; }
        /// <summary>
        /// данные
        /// </summary>
        object Source { get; }
        /// <summary>
        /// обновление данных
        /// </summary>
        int Refresh();
        /// <summary>
        /// перекомпоновка
        /// </summary>
        void Recompose();
    }
}
