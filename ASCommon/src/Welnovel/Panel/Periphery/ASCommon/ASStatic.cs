using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Welnovel.Panel.Periphery.Common;
using Resources = global::ASCommon.Properties.Resources;

namespace Welnovel.Panel.Periphery.ASCommon
{
    /// <summary>
    /// Общие данные плагинов автосамплеров старого поколения: конфигурация и шприцы, хост и
    /// плагин, текущая пробирка для компилятора, постоянные перемещений.
    /// </summary>
    public static class ASStatic
    {
        /// <summary>
        /// PP3-PP7 take their ASConfig values on first use of ASStatic. After that they change only
        /// through their setters.
        /// </summary>
        static ASStatic()
        {
            PP3 = ASConfig.AS2M_PP3;
            PP4 = ASConfig.AS2M_PP4;
            PP5 = ASConfig.AS2M_PP5;
            PP6 = ASConfig.AS2M_PP6;
            PP7 = ASConfig.AS2M_PP7;
            ASSyringes = new ASSyringes
            {
                new ASSyringe { Guid = "{5B0E7C1D-2F4A-4C6B-9E21-6A0D3F8B1C01}", Name = "Hamilton 701 " + Resources.ASStatic_Hamilton_701, MaxVolume = 10, ScaleLength = 54, NeedleLength = 43 },
                new ASSyringe { Guid = "{5B0E7C1D-2F4A-4C6B-9E21-6A0D3F8B1C02}", Name = Resources.ASStatic_ASStatic_Узел_дозирования_для_промывки_сверху, MaxVolume = 10, ScaleLength = 54, NeedleLength = 43, IsUpWashingEnabled = true },
                new ASSyringe { Guid = "{5B0E7C1D-2F4A-4C6B-9E21-6A0D3F8B1C03}", Name = Resources.ASStatic_ASStatic_NameStr, MaxVolume = 10, ScaleLength = 54, NeedleLength = 51, MaxEvaporatorDepth = 37 },
                new ASSyringe { Guid = "{5B0E7C1D-2F4A-4C6B-9E21-6A0D3F8B1C04}", Name = "Hamilton 75 ASN " + Resources.ASStatic_Hamilton_75_ASN, MaxVolume = 5, ScaleLength = 54, NeedleLength = 43 },
                new ASSyringe { Guid = "{5B0E7C1D-2F4A-4C6B-9E21-6A0D3F8B1C05}", Name = "Hamilton 7001 ASRN " + Resources.ASStatic_Hamilton_7001_ASRN, MaxVolume = 1, ScaleLength = 27, NeedleLength = 43 },
                new ASSyringe { Guid = "{5B0E7C1D-2F4A-4C6B-9E21-6A0D3F8B1C06}", Name = "Hamilton 7000.5 ASRN " + Resources.ASStatic_Hamilton_7000_5_ASRN, MaxVolume = 0.5, ScaleLength = 27, NeedleLength = 43 },
                new ASSyringe { Guid = "{5B0E7C1D-2F4A-4C6B-9E21-6A0D3F8B1C07}", Name = "Hamilton 1710 " + Resources.ASStatic_Hamilton_1710_RN, MaxVolume = 100, ScaleLength = 60, NeedleLength = 51, MaxEvaporatorDepth = 37, IsAirSyringe = true },
                new ASSyringe { Guid = "{5B0E7C1D-2F4A-4C6B-9E21-6A0D3F8B1C08}", Name = Resources.ASStatic_ASStatic__250_мкл, MaxVolume = 250, ScaleLength = 60, NeedleLength = 51, MaxEvaporatorDepth = 37, IsAirSyringe = true },
            };
            Config = new ASConfig();
            ChannelStartCount = 1;
            // Both sample vials start at 1.
            SampleVial = 1;
            SampleVial2 = 1;
        }

        public static ASSyringes ASSyringes { get; private set; }

        public static ASConfig Config { get; private set; }

        /// <summary>
        /// Хост, переданный плагину в Init.
        /// </summary>
        public static IPeripheryPluginMaster Host { get; set; }

        /// <summary>
        /// Плагин, которому принадлежат команды окон последовательности.
        /// </summary>
        public static IPeripheryPlugin Plugin { get; set; }

        /// <summary>
        /// Пробирки, которые компилятор подставляет в стадии отбора пробы.
        /// </summary>
        public static byte SampleVial { get; set; }
        public static byte SampleVial2 { get; set; }

        /// <summary>
        /// Число каналов старта хроматографа (из IChromatographInfo).
        /// </summary>
        public static int ChannelStartCount { get; set; }

        public static double PP3 { get; set; }
        public static double PP4 { get; set; }
        public static double PP5 { get; set; }
        public static double PP6 { get; set; }
        public static double PP7 { get; set; }

        public const byte DefCarretSpeed = 4;
        public const byte MaxCarretSpeed = 9;
        public const byte DefPistonSpeed = 4;
        /// <summary>
        /// Пауза перед срабатыванием выпаривателя, мс.
        /// </summary>
        public const uint DefWaitTime = 1000;
        public const double SlivVialDepth = 8;
        public const double EvaporatorWidth = 11;
        /// <summary>
        /// GetSafeVolume keeps this fraction of the syringe volume in reserve.
        /// </summary>
        public const double MaxSafeVolumePercent = ASSyringe.CriticalVolumeKoeff;

        public static int EvaporatorCount
        {
            get { return Config.EvaporatorsCount; }
        }

        public static string DefaultMethodName
        {
            get { return Resources.ASStatic_DefaultMethodName; }
        }

        public static string NewMethodName
        {
            get { return Resources.ASStatic_NewMethodName; }
        }

        private static Dispatcher _dispatcher;

        /// <summary>
        /// Диспетчер окон Панели (или текущего потока, если приложения WPF нет).
        /// </summary>
        public static Dispatcher Dispatcher
        {
            // Resolved on first read and cached. If no WPF application exists then, the calling
            // thread's dispatcher stays cached even after one appears, unless the setter replaces
            // it.
            get { return _dispatcher ?? (_dispatcher = ApplicationDispatcher() ?? Dispatcher.CurrentDispatcher); }
            set { _dispatcher = value; }
        }

        static Dispatcher ApplicationDispatcher()
        {
            return Application.Current == null ? null : Application.Current.Dispatcher;
        }

        public static Brush NormalForeground
        {
            get { return Brushes.Black; }
        }

        public static Brush ErrorForeground
        {
            get { return Brushes.Red; }
        }

        /// <summary>
        /// Привязывает свойство target к свойству конфигурации по пути path.
        /// </summary>
        public static void AddConfigBinding([Localizable(false)] string path, DependencyObject target, DependencyProperty property, IValueConverter converter = null)
        {
            // Config is set once in the static constructor, so the binding source stays the same
            // object for the process lifetime.
            BindingOperations.SetBinding(target, property, new Binding(path) { Source = Config, Converter = converter, Mode = BindingMode.OneWay });
        }

        /// <summary>
        /// Новая информация о пробе от хоста; при заданной прежней - её копия.
        /// </summary>
        public static ISampleInfo NewSampleInfoEx(IPeripheryPluginMaster host, ISampleInfo source)
        {
            if (host == null)
                return null;
            // A copy is made by serialising the source and having the host rebuild it. Without a
            // host the result is null, including for Clone.
            return source == null ? host.NewSampleInfo() : host.GetSampleInfo(source.Serialize());
        }

        public static ISampleInfo Clone(this ISampleInfo source)
        {
            return NewSampleInfoEx(Host, source);
        }

        /// <summary>
        /// Шаги каретки по глубине (мм).
        /// </summary>
        public static ushort CarretSteps(double depth)
        {
            // Depth divided by PP4, rounding halves away from zero. With PP4 = 0.5, a depth of
            // 1.25 gives 2.5, which rounds to 3 steps.
            return (ushort)Math.Round(depth / PP4, MidpointRounding.AwayFromZero);
        }

        public static ushort GetVialCode(Enum vial)
        {
            // Convert.ToUInt16 throws OverflowException for enum values outside 0..65535.
            return Convert.ToUInt16(vial);
        }

        public static double GetSafeVolume()
        {
            // For MaxVolume 10 and a coefficient of 0.2 this gives 8.
            return Config.Syringe.MaxVolume * (1 - MaxSafeVolumePercent);
        }

        /// <summary>
        /// Промывка пробой не меньше критического объёма шприца.
        /// </summary>
        public static double GetSampleWashingVolume(double volume)
        {
            // For example, with a critical volume of 2, a request of 1 gives 2 and a request of 5
            // gives 5.
            return Math.Max(Config.Syringe.CriticalVolume, volume);
        }

        /// <summary>
        /// Скорость для объёма больше критического ограничивается безопасной.
        /// </summary>
        public static void CorrectSpeedValue(Parameter<int> speed, double volume)
        {
            // Max is lowered first and Value is clamped after, so Value never stays above the new
            // Max.
            speed.Max = volume > Config.Syringe.CriticalVolume ? ASSyringe.SafeSpeed : ASSyringe.MaxSpeed;
            if (speed.Value > speed.Max)
                speed.Value = speed.Max;
        }

        public static object GetValue(object source, [Localizable(false)] string propertyName)
        {
            // propertyName must name a public instance property of source. Otherwise GetProperty
            // returns null and the call throws.
            return source.GetType().GetProperty(propertyName).GetValue(source, null);
        }

        public static string ToString(StringBuilder sb)
        {
            // TrimEnd drops trailing whitespace, including the line break left by a final
            // AppendLine.
            return sb.ToString().TrimEnd();
        }

        [Localizable(false)]
        public static string ToHex(byte[] data)
        {
            // Null and empty arrays give resource texts instead of hex.
            if (data == null)
                return Resources.ASStatic_NullArray;
            if (data.Length == 0)
                return Resources.ASStatic_EmptyArray;
            // Each byte becomes two upper-case hex digits separated by spaces, e.g. { 5, 3 } gives
            // "05 03".
            return string.Join(" ", data.Select(a => a.ToString("X2")));
        }

        public static string ToHex(this byte value)
        {
            return value.ToString("X2");
        }

        public static string BoolToString(this bool value)
        {
            return value ? Resources.ASStatic_BoolToString_Да : Resources.ASStatic_BoolToString_Нет;
        }
    }
}
