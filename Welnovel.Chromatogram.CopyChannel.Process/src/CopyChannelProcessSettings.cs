namespace Welnovel.Chromatogram.CopyChannel.Process
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using Welnovel.Chromatogram.BaseProcessSettings;
	using Welnovel.Chromatogram.Model;

	/// <summary>
	///     The process settings.
	/// </summary>
	public class CopyChannelProcessSettings : BaseSettings
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="CopyChannelProcessSettings" /> class.
		/// </summary>
		/// <param name="id">
		///     The id.
		/// </param>
		/// <param name="data">
		///     The data.
		/// </param>
		/// <param name="settings">
		///     The settings.
		/// </param>
		public CopyChannelProcessSettings(string id, PluginData data, Extras settings)
			: base(id, data, settings)
		{
		}

		/// <summary>
		///     Gets or sets the channel list.
		/// </summary>
		public List<string> ChannelList
		{
			get
			{
				// A new list is parsed on every read, so changing the returned list does not
				// change the stored setting.
				return this.FromString(this.Get<string>("ChannelList"));
			}

			set
			{
				this.Set("ChannelList", this.ToString(value), VariableLevel.Session);
			}
		}

		/// <summary>
		///     Gets or sets the selected chromatograms.
		/// </summary>
		public List<string> SelectedChromatograms
		{
			get
			{
				return this.FromString(this.Get<string>("SelectedChromatograms"));
			}

			set
			{
				this.Set("SelectedChromatograms", this.ToString(value), VariableLevel.Session);
			}
		}

		private string ToString(IEnumerable<string> values)
		{
			// A null list is stored as an empty string, which FromString reads back as an empty
			// list.
			if (values == null)
			{
				return string.Empty;
			}

			var stringBuilder = new StringBuilder();
			foreach (var value in values)
			{
				stringBuilder.Append(value);
				// Each value is followed by a null character, so "a","b" becomes "a\0b\0". Values
				// must not contain a null character themselves.
				stringBuilder.Append('\0');
			}

			return stringBuilder.ToString();
		}

		private List<string> FromString(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return new List<string>();
			}

			// Empty entries are dropped, so the trailing terminator and any empty names never
			// reach callers; an empty name therefore cannot be stored.
			return value.Split('\0').Where(item => !string.IsNullOrEmpty(item)).ToList();
		}
	}
}
