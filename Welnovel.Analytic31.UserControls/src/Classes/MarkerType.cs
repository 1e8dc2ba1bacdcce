namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Тип маркера для спецметода.
	/// </summary>
	public enum MarkerType
	{
		/// <summary>
		/// Нет.
		/// </summary>
		None,
		/// <summary>
		/// Только значение.
		/// </summary>
		Simple,
		/// <summary>
		/// Значение и процент.
		/// </summary>
		SimplePercent,
		/// <summary>
		/// Только значение только для чтения.
		/// </summary>
		ReadOnlySimple,
		/// <summary>
		/// Значение и процент только для чтения.
		/// </summary>
		ReadOnlySimplePercent
	}
}
