/*
 * Keeps an IPv4 address in three synchronized forms: four byte octets, a packed unsigned integer,
 * and an IPAddress. Changing any octet rebuilds the integer. The integer's callback builds a new
 * IPAddress, and that callback writes the octets and the integer back. Each callback returns early
 * when the new value equals the old one, which stops the loop once all forms agree. Port and
 * PortVisibility are stored separately and are not linked to the address.
 */
namespace Welnovel.Panel.PluginUiCommon.UserControls
{
  using System;
  using System.Linq;
  using System.Net;
  using System.Windows;

  public partial class IpControl
  {
    /// <summary>
    /// Only stored and exposed here; no code in this class reads it.
    /// </summary>
    public static readonly DependencyProperty PortVisibilityProperty = DependencyProperty.Register(
      "PortVisibility",
      typeof (Visibility),
      typeof (IpControl), new PropertyMetadata(Visibility.Visible));

    /// <summary>
    /// Octet1 is the first dotted part of the address. Every octet change goes through OctetChanged
    /// to rebuild the packed integer.
    /// </summary>
    public static readonly DependencyProperty Octet1Property =
      DependencyProperty.Register("Octet1", typeof (byte), typeof (IpControl),
        new FrameworkPropertyMetadata((byte) 0, OctetChanged));

    public static readonly DependencyProperty Octet2Property =
      DependencyProperty.Register("Octet2", typeof (byte), typeof (IpControl),
        new FrameworkPropertyMetadata((byte) 0, OctetChanged));

    public static readonly DependencyProperty Octet3Property =
      DependencyProperty.Register("Octet3", typeof (byte), typeof (IpControl),
        new FrameworkPropertyMetadata((byte) 0, OctetChanged));

    public static readonly DependencyProperty Octet4Property =
      DependencyProperty.Register("Octet4", typeof (byte), typeof (IpControl),
        new FrameworkPropertyMetadata((byte) 0, OctetChanged));

    /// <summary>
    /// Binds two-way by default, but no callback is attached, so it never affects the address
    /// properties.
    /// </summary>
    public static readonly DependencyProperty PortProperty = DependencyProperty.Register("Port",
      typeof (ushort),
      typeof (IpControl),
      new FrameworkPropertyMetadata((ushort) 0,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty IpAddressIntProperty = DependencyProperty.Register(
      "IpAddressInt",
      typeof (uint),
      typeof (IpControl),
      new FrameworkPropertyMetadata(0U, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IpIntChanged));

    public static readonly DependencyProperty IpAddressProperty = DependencyProperty.Register("IpAddress",
      typeof (IPAddress),
      typeof (IpControl),
      new FrameworkPropertyMetadata(IPAddress.Any,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IpAddressChanged));


    public IpControl()
    {
      InitializeComponent();
    }

    public Visibility PortVisibility
    {
      get { return (Visibility) GetValue(PortVisibilityProperty); }
      set { SetValue(PortVisibilityProperty, value); }
    }

    /// <summary>
    /// The equality check keeps a write-back from BuildOctets that repeats the current value from
    /// rebuilding the integer again.
    /// </summary>
    private static void OctetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (Equals(e.NewValue, e.OldValue))
        return;

      ((IpControl) d).BuildIp();
    }

    public byte Octet1
    {
      get { return (byte) GetValue(Octet1Property); }
      set { SetValue(Octet1Property, value); }
    }

    public byte Octet2
    {
      get { return (byte) GetValue(Octet2Property); }
      set { SetValue(Octet2Property, value); }
    }

    public byte Octet3
    {
      get { return (byte) GetValue(Octet3Property); }
      set { SetValue(Octet3Property, value); }
    }

    public byte Octet4
    {
      get { return (byte) GetValue(Octet4Property); }
      set { SetValue(Octet4Property, value); }
    }

    public ushort Port
    {
      get { return (ushort) GetValue(PortProperty); }
      set { SetValue(PortProperty, value); }
    }

    /// <summary>
    /// Converts the packed integer to an IPAddress, which in turn updates the octets.
    /// </summary>
    private static void IpIntChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (Equals(e.NewValue, e.OldValue))
        return;

      var self = d as IpControl;
      if (self == null)
        return;

      // BitConverter uses the machine's byte order. On little-endian, 0x0A01A8C0 gives bytes C0 A8
      // 01 0A, which is 192.168.1.10.
      self.IpAddress = new IPAddress(BitConverter.GetBytes((uint) e.NewValue).ToArray());
    }

    public uint IpAddressInt
    {
      get { return (uint) GetValue(IpAddressIntProperty); }
      set { SetValue(IpAddressIntProperty, value); }
    }

    /// <summary>
    /// Copies the address bytes into the octets, then packs them into the integer again. When the
    /// value came from IpIntChanged, the integer is unchanged and the chain stops.
    /// </summary>
    private static void IpAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (Equals(e.NewValue, e.OldValue))
        return;

      var self = d as IpControl;
      if (self == null)
        return;

      self.BuildOctets();
      // If IpAddress was set to null, BuildOctets changes nothing, so this repacks the previous
      // octets.
      self.IpAddressInt = ((uint) self.Octet4 << 24) | ((uint) self.Octet3 << 16) | ((uint) self.Octet2 << 8) |
                          self.Octet1;
    }

    public IPAddress IpAddress
    {
      get { return (IPAddress) GetValue(IpAddressProperty); }
      set { SetValue(IpAddressProperty, value); }
    }

    private void BuildIp()
    {
      IpAddressInt = ((uint) Octet4 << 24) | ((uint) Octet3 << 16) | ((uint) Octet2 << 8) | Octet1;
    }

    private void BuildOctets()
    {
      // A null address leaves the octets as they were.
      if (IpAddress == null)
        return;

      // Only the first four bytes are read into the octets.
      var address = IpAddress.GetAddressBytes();

      Octet1 = address[0];
      Octet2 = address[1];
      Octet3 = address[2];
      Octet4 = address[3];
    }
  }
}
