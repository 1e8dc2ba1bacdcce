namespace Welnovel.Panel.PM2.Helpers
{
	/// <summary>
	/// DoNothing = 0xFF lies outside the Close and Open values 0 and 1.
	/// </summary>
	internal enum ValvePositionSwitch
	{
		Close = 0,
Open = 1,
		DoNothing = 0xFF,
	}
}
