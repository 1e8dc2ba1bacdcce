namespace Welnovel.Panel.PM2.Helpers
{
	/// <summary>
	/// DoNothing = 0xFF lies outside the Close1 and Open1 values 0 and 1.
	/// </summary>
	internal enum ValvePositionSwitch
	{
		Close1 = 0,
		Open1 = 1,
		DoNothing = 0xFF,
	}
}
