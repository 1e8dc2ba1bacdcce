/*
 * Holds one registered IFirmwareService; Service is null until Register, and each Register
 * replaces the last.
 */
namespace Welnovel.Panel.Common.Helpers
{
  public static class FirmwareServiceProvider
  {
    private static IFirmwareService _service;

    public static void Register(IFirmwareService service)
    {
      _service = service;
    }

    public static IFirmwareService Service
    {
      get { return _service; }
    }
  }
}
