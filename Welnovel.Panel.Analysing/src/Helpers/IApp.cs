namespace Welnovel.Panel.Analysing.Helpers
{
	/// <summary>
	/// Controls an application window; each call reports success.
	/// </summary>
	public interface IApp
	{
		bool Show();

		bool Close();

		bool Restart();
	}
}
