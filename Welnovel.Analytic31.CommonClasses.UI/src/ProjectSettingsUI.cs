/*
 * Caches display settings per channel and a colour per group, and links each cached object to
 * UniversalStorage so its values are persisted. The first request for a channel or group creates
 * the object with the next palette colour from DefColors. It then registers getter and setter
 * pairs under generated names and listens to the object's PropertyChanged through a weak event.
 * ReceiveWeakEvent maps a changed property name back to the same storage name and asks the store
 * to update it. ClearCache empties both caches and restarts the palette.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    public class ProjectSettingsUI : IWeakEventListener
    {
        /// <summary>
        /// Keyed by channel Id, or by one fixed fallback key when the Id is null, so all channels
        /// without an Id share one settings object.
        /// </summary>
        private readonly Dictionary<string, ChannelSettings> _dic = new Dictionary<string, ChannelSettings>();
        /// <summary>
        /// Keyed by group name; the name must not be null, because Dictionary rejects null keys.
        /// </summary>
        private readonly Dictionary<string, GroupColor> _groupColorDic = new Dictionary<string, GroupColor>();
        private readonly UniversalStorage _storage;

        public ProjectSettingsUI(UniversalStorage storage)
        {
            _storage = storage;

            PeakCaption = new PeakCaption();
            SpectrSettings = new SpectrSettings();
            SpectrSettings.Register(storage, Prefixs.Spectr);
            SynchroGraphSettings = new SynchroGraphSettings();
            SynchroGraphSettings.Register(storage, Prefixs.SynchroGraph);
            // PeakCaption is registered on the storage here, while the two settings objects
            // register themselves under their own prefixes.
            _storage.RegisterObject(PeakCaption, Prefixs.Graph);
        }

        public IEnumerable<ResultPeak> ApplyChannelSettings(IEnumerable<ResultPeak> peaks)
        {
            // Runs lazily: settings are assigned only as the sequence is enumerated, and each peak
            // is changed in place; a null sequence yields nothing.
            foreach (var peak in peaks ?? Enumerable.Empty<ResultPeak>())
            {
                var channel = peak.Channel;
                if (channel != null)
                {
                    peak.Settings = GetChannelSettings(channel);
                }
                yield return peak;
            }
        }

        public SpectrSettings SpectrSettings { get; private set; }

        public SynchroGraphSettings SynchroGraphSettings { get; private set; }

        public PeakCaption PeakCaption { get; private set; }

        public void ClearCache()
        {
            // Restarting the palette means channels and groups created after the clear take
            // colours again from the first entry.
            DefColors.Reset();
            lock (_dic)
            {
                _dic.Clear();
            }
            lock (_groupColorDic)
            {
                _groupColorDic.Clear();
            }
        }

        public ChannelSettings GetChannelSettings(Channel channel, ChannelSettings defSettings = null)
        {
            lock (_dic)
            {
                var key = ((IIdItem)channel).Id ?? "Ключ по умолчанию";
                if (_dic.ContainsKey(key))
                {
                    return _dic[key];
                }
                // defSettings is used only when the channel is not cached yet; on later calls it
                // is ignored and the cached object is returned.
                var settings = defSettings ?? CreateDefaultChannelSettings(channel);
                // Removing before adding keeps a caller-supplied defSettings from being listened
                // to twice by this instance.
                PropertyChangedEventManager.RemoveListener(settings, this, String.Empty);
                PropertyChangedEventManager.AddListener(settings, this, String.Empty);
                
                // Storage names come from the channel Name, not from the Id used as the cache key,
                // so two channels with different Ids but the same Name use the same storage
                // entries.
                _storage.Register( CreateName(settings,"IsVisible"), () => settings.IsVisible, 
                    a => settings.IsVisible = (bool)a);
                
                // The colour is stored as an int through GuiUtils; restoring it goes through the
                // Color setter, which applies MakeContrastColor.
                _storage.Register(CreateName(settings, "Color"), () => GuiUtils.ToInt(settings.Color),
                    a => settings.Color = GuiUtils.ToColor((int)a) );

                _dic.Add(key, settings);
                return settings;
            }
        }

        public GroupColor GetGroupColor(string groupName)
        {
            lock (_groupColorDic)
            {
                if (_groupColorDic.ContainsKey(groupName))
                {
                    return _groupColorDic[groupName];
                }
                var groupColor = CreateDefaultGroupColor(groupName);
                PropertyChangedEventManager.AddListener(groupColor, this, String.Empty);
                
                // Only the colour is persisted for a group, under the name built by CreateName.
                _storage.Register(CreateName(groupColor, "Color"), () => GuiUtils.ToInt(groupColor.Color),
                    a => groupColor.Color = GuiUtils.ToColor((int)a) );

                _groupColorDic.Add(groupName, groupColor);
                return groupColor;
            }
        }

        private static string CreateName(ChannelSettings settings, string subName)
        {
            var id = settings.Channel.Name ?? String.Empty;
            // Example: a channel named A gives "ChannelA_IsVisible" and "ChannelA_Color"; a null
            // name gives "Channel_Color".
            return String.Format("Channel{0}_{1}", id, subName);
        }

        private static string CreateName(GroupColor groupColor, string subName)
        {
            var groupName = groupColor.Name ?? String.Empty;
            return String.Format("GroupColor{0}_{1}", groupName, subName);
        }

        private ChannelSettings CreateDefaultChannelSettings(Channel channel)
        {
            // Visible by default only for integrable channels or those whose DetectorType is
            // exactly "MSD"; each new object takes the next palette colour, so the order of
            // creation decides the colours.
            return new ChannelSettings(channel)
            {
                IsVisible = channel.IsIntegrable || channel.DetectorType == "MSD",
                Color = DefColors.NextColor
            };
        }

        private GroupColor CreateDefaultGroupColor(string groupName)
        {
            return new GroupColor(groupName)
            {
                Color = DefColors.NextColor
            };
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only PropertyChanged args are handled; the changed property name becomes the storage
            // suffix, and it matches the registered names because IsVisibleStr and ColorStr equal
            // the names passed to CreateName.
            var ex = e as System.ComponentModel.PropertyChangedEventArgs;
            var settings = sender as ChannelSettings;
            if (ex == null)
            {
                return false;
            }
            else if (settings != null)
            {
                _storage.UpdateStore(CreateName(settings, ex.PropertyName));
                return true;
            }
            else
            {
                var groupColor = sender as GroupColor;
                if (groupColor != null)
                {
                    _storage.UpdateStore(CreateName(groupColor, ex.PropertyName));
                    return true;
                }
                return false;
            }
        }
    }

    public class ChannelSettings : BasePropertyChanged
    {
        public const string IsVisibleStr = "IsVisible";

        private bool _isVisible;

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (_isVisible == value)
                {
                    return;
                }
                _isVisible = value;
                OnPropertyChanged(IsVisibleStr);
            }
        }

        public const string ColorStr = "Color";

        private Color _color;

        public ChannelSettings(Channel channel)
        {
            Channel = channel;
        }

        public Channel Channel { get; private set; }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                // The incoming value is compared with the stored colour, which is the
                // contrast-adjusted one, so only a value equal to what MakeContrastColor produced
                // is ignored.
                if (_color == value)
                {
                    return;
                }
                _color = GuiUtils.MakeContrastColor(value);
                OnPropertyChanged(ColorStr);
            }
        }
    }

    public class GroupColor : BasePropertyChanged
    {
        public const string ColorStr = "Color";

        private Color _color;

        public GroupColor(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                // No equality check and no contrast adjustment: every assignment raises Color and
                // so leads to a storage update through ReceiveWeakEvent.
                _color = value;
                OnPropertyChanged(ColorStr);
            }
        }
    }

    public static class DefColors
    {
        static DefColors()
        {
            // A public field that can be changed, initialised to an opaque light grey.
            CacheColor = Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0);
            // Twelve opaque colours starting with black; NextColor cycles through them in this
            // order.
            var colors = new[]
            {
                new Color {A = 255, R = 0, G = 0, B = 0},
                new Color {A = 255, R = 0, G = 0, B = 255},
                new Color {A = 255, R = 255, G = 0, B = 0},
                new Color {A = 255, R = 0, G = 128, B = 0},
                new Color {A = 255, R = 128, G = 0, B = 128},
                new Color {A = 255, R = 0, G = 128, B = 128},
                new Color {A = 255, R = 0, G = 0, B = 128},
                new Color {A = 255, R = 190, G = 0, B = 0},
                new Color {A = 255, R = 128, G = 128, B = 0},
                new Color {A = 255, R = 200, G = 100, B = 0},
                new Color {A = 255, R = 128, G = 0, B = 0},
                new Color {A = 255, R = 0, G = 128, B = 255}
            };

            Colors = colors;
            // The first palette entry as an int: opaque black packs to 0xFF000000, which is
            // -16777216 as a signed int.
            DefaultColor = ToInt(colors[0]);
        }

        public static Color[] Colors { get; private set; }

        public static Color CacheColor;

        /// <summary>
        /// Number of colours handed out since the last Reset.
        /// </summary>
        private static long _num;

        public static void Reset()
        {
            _num = 0;
        }

        public static Color NextColor
        {
            get
            {
                var n = _num;
                _num++;
                // Example: the thirteenth call, with n = 12, wraps to Colors[0], since Count() of
                // the array is 12.
                return Colors[n % Colors.Count()];
            }
        }

        public static int DefaultColor { get; private set; }

        public static int ToInt(this Color color)
        {
            // Packs the colour as 0xAARRGGBB; opaque red (255, 255, 0, 0) gives 0xFFFF0000, and
            // any A of 128 or more makes the result negative.
            return (color.A << 24) | (color.R << 16) |
                (color.G << 8) | (color.B);
        }

        public static Color ToColor(this int integer)
        { 
            // Reverses ToInt: each byte is shifted and masked out, so ToColor(ToInt(c)) gives back
            // c.
            return new Color
            {
                A = Convert.ToByte((integer >> 24) & 255),
                R = Convert.ToByte((integer >> 16) & 255),
                G = Convert.ToByte((integer >> 8) & 255),
                B = Convert.ToByte((integer) & 255)
            };
        }
    }
}
