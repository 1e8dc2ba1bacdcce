namespace Welnovel.Analytic31.CommonClasses.Connection
{
	/// <summary>
	/// Класс параметров для создания 3D
	/// </summary>
	public class Params3D
	{
		/// <summary>
		/// Параметр 3D - время сканирования в минутах
		/// </summary>
		public double StartTime { get; set; }
		/// <summary>
		/// Параметр 3D - первый сканированный отчет
		/// </summary>
		public double StartScan { get; set; }
		/// <summary>
		/// Параметр 3D - последний сканированный отчет
		/// </summary>
		public double EndScan { get; set; }
		/// <summary>
		/// Параметр 3D - количество каналов - сканов на одном отчете
		/// </summary>
		public int CountPerScan { get; set; }
		/// <summary>
		/// Параметр 3D - тип данных канала
		/// </summary>
		public DataType DataType { get; set; }
		/// <summary>
		/// Параметр 3D - информация по каналам (спектрам)
		/// </summary>
		public FixChannel[] FixChannels { get; set; }
	}

	/// <summary>
	/// Класс параметров канала (спектра)
	/// </summary>
	public class FixChannel
	{
		/// <summary>
		/// Параметр 3D - длина волны (X - центр волны, nm)
		/// </summary>
		public double WaveLength { get; set; }
		/// <summary>
		/// Параметр 3D - ширина волны (width - диапазон волны, nm)
		/// </summary>
		public double ChannelWidth { get; set; }
	}
}
