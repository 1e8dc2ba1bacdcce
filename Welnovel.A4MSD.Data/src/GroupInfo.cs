namespace Welnovel.A4MSD.Data
{
	/// <summary>
	/// Информация о группе
	/// </summary>
	/// <remarks>Конечное время не используется потолку что оно может быть вычислено исходя из индекса и количества</remarks>
	internal class GroupInfo
	{
		/// <summary>
		/// Идентификатор группы
		/// </summary>
		public uint GroupId
		{
			get;
			private set;
		}

		/// <summary>
		/// Количество сканов в группе
		/// </summary>
		public int GroupSize
		{
			get;
			private set;
		}

		/// <summary>
		/// Создает экземпляр
		/// </summary>
		/// <param name="groupId">Идентификатор группы</param>
		/// <param name="groupSize">Количество сканов в группе</param>
		public GroupInfo(uint groupId, int groupSize)
		{
			GroupId = groupId;
			GroupSize = groupSize;
		}
	}
}
