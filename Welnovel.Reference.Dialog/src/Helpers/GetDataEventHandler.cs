/*
 * Event handler taking a sender and GetDataEventArgs.
 */
namespace Welnovel.Reference.Dialog.Helpers
{
	public delegate void GetDataEventHandler(object sender, GetDataEventArgs eventArgs);
}
