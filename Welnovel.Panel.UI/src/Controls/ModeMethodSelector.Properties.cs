namespace Welnovel.Panel.UI.Controls
{
}
