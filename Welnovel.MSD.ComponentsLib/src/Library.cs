namespace Welnovel.MSD.ComponentsLib
{
	/// <summary>
	/// Представляет библиотеку компонентов.
	/// </summary>
	public class Library
	{
		/// <summary>
		/// Компоненты библиотеки: кроме ионов хранится дополнительная информация
		/// о компонентах: MW, группа, источник, CAS-номер.
		/// </summary>
		public LibComponent[] Components { get; set; }
	}

	/// <summary>
	/// Представляет компонент.
	/// </summary>
	public class LibComponent
	{
		/// <summary>
		/// Название.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// CAS-номер.
		/// </summary>
		public uint CasNo { get; set; }

		/// <summary>
		/// Группа.
		/// </summary>
		public string Group { get; set; }

		/// <summary>
		/// Массив ионов.
		/// </summary>
		public double[] Ions { get; set; }

		/// <summary>
		/// Молекулярная масса.
		/// </summary>
		public double MW { get; set; }

		/// <summary>
		/// Источник.
		/// </summary>
		public string Source { get; set; }
	}
}
