namespace Welnovel.Panel.Analysing
{
	/// <summary>
	/// Specifies whether session wants to use permanently selected channels
	/// or allow scheduler to select channels.
	/// </summary>
	public enum ChannelsSelectionPriority
	{
		Session,
		Scheduler,
	}
}
