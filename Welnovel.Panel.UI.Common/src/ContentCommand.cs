/*
 * Holds an id and display name for a command; ContentHostingService.Commands keeps only this
 * concrete type.
 */
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.UI.Common
{
  public class ContentCommand : IContentCommand
  {
    public string Id { get; set; }
    public string Name { get; set; }
  }
}
