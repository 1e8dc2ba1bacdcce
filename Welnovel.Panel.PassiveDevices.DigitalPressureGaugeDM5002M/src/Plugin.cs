using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.DigitalPressureGaugeDM5002M
{
  /// <summary>
  ///   Плагин измерительного прибора для взаимодействия с цифровым манометром ДМ5002М
  /// </summary>
  public class Plugin : IConnectionParametersPassiveDevicePlugin
  {
    /// <summary>
    ///   Идентификатор прибора
    /// </summary>
    public string Id
    {
      get { return "Welnovel.Panel.PassiveDevices.DigitalPressureGaugeDM5002M"; }
    }


    /// <summary>
    ///   Имя прибора
    /// </summary>
    public string Name
    {
      get { return "Цифровой манометр ДМ5002М"; }
    }


    /// <summary>
    ///   Возвращает объект, представляющий прибор
    /// </summary>
    public IPassiveDevice GetDevice(string connectionId)
    {
      // Each call returns a new device, and connectionId is not used.
      return new DigitalPressureGauge();
    }
    //==============================================================================
    // Реализация интерфейса IConnectionParametersPassiveDevicePlugin
    //==============================================================================

    /// <summary>
    ///   Параметры соединения прибора с полигоном
    /// </summary>
    public Welnovel.Panel.Common.ConnectionParameters ChannelSettings { get; set; } = DefaultParameters;
    /// <summary>
    /// Настройки соединения по умолчанию
    /// </summary>
    private static readonly Welnovel.Panel.Common.ConnectionParameters DefaultParameters = new Welnovel.Panel.Common.ConnectionParameters
    {
      ConnectionType = Welnovel.Panel.Common.ConnectionType.Serial,
      Cts = true,
      SerialPortBaudRate = 9600,
    };
  }
}
