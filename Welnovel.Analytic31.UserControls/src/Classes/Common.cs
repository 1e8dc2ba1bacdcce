/*
 * Shared helpers for the user controls: a lazily created settings proxy, a cached XAML parser
 * context used to turn string resources into resource dictionaries, chart point creation, and
 * wrapping a chromatogram's channels into group-sorted ChannelEx items. Both static fields are
 * filled on first use and reused afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.UserControls.Classes
{
	public static class Common
	{
		static ProxyCommonSettings _proxyCommonSettings;
		static ParserContext _pc;

		public static ProxyCommonSettings ProxyCommonSettings
		{
			// Created on first access and kept for later calls.
			get { return _proxyCommonSettings ?? (_proxyCommonSettings = new ProxyCommonSettings()); }
		}

		public static LabeledPoint CreateLabeledPoint(double x, double y,
												 string label = null)
		{
			// Weight is set to the same value as y, so a point at y = 3.5 also has weight 3.5.
			return new LabeledPoint(x, y, label)
			{
				Weight = y
			};
		}

		/// <summary>
		/// Получить ресурсы из строки
		/// </summary>
		public static ResourceDictionary GetResourceDictionary(string name)
		{
			string resourceString = Resources.ResourceManager.GetString(name);
			// The resource text is encoded as UTF-16 bytes so XamlReader can load it from a
			// stream.
			MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(resourceString));
			ParserContext pc = GetParserContext();
			return (ResourceDictionary)XamlReader.Load(stream, pc);
		}

		/// <summary>
		/// ParserContext для загрузки ресурсов из фалйов
		/// </summary>
		/// <returns></returns>
		public static ParserContext GetParserContext()
		{
			// The same context is reused after the first call, so namespace mappings are added
			// only once.
			if (_pc != null) return _pc;

			ParserContext pc = new ParserContext();
			pc.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
			pc.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
			// можно установить нужные namespace'ы страниц тут !!!
			pc.XmlnsDictionary.Add("UserControls", "clr-namespace:Welnovel.Analytic31.UserControls");
			_pc = pc;
			return pc;
		}
		
		/// <summary>
		/// Обеспечиваем группировку на хранилище
		/// </summary>
		/// <param name="chromatogram"></param>
		/// <returns></returns>
		public static List<ChannelEx> GetChannelsEx(this Chromatogram.Model.Chromatogram chromatogram)
		{
			List<ChannelEx> channelExs = new List<ChannelEx>();
			if (chromatogram == null)
				return channelExs;

			channelExs.AddRange(chromatogram.Channels.Select(channel => new ChannelEx(channel)));
			// OrderBy is a stable sort, so channels within one group keep their original
			// chromatogram order.
			return channelExs.OrderBy(a => a.Group).ToList();
		}
	}

	// Дополнительные св-ва канала, по которым мы потом производим сортировку
	public class ChannelEx
	{
		public const string GroupStr = "Group";

		public ChannelEx(Channel channel)
		{
			this.Channel = channel;
			Settings = StorageUI.ProjectSettings.GetChannelSettings(channel, null);
			// The clipboard check comes first, so a clipboard channel goes to the Clipboard group
			// even if it is integrable.
			if (channel.GetIsClipboard())
				Group = ChannelGroup.Clipboard;            
			else
				Group = channel.IsIntegrable ? ChannelGroup.Detector : ChannelGroup.Diagnostics;
		}

		public Channel Channel { get; private set; }
		public ChannelSettings Settings { get; private set; }
		public ChannelGroup Group { get; private set; }
		public object Tag { get; set; }
	}
}
