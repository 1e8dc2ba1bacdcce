/*
 * Keeps a named on/off flag for each graph and round-trips the whole set through a string.
 * GraphSetting holds a name and an IsActive flag that starts true and raises change notification.
 * GraphSettings keeps a list of them, reached by name through an indexer that adds missing entries
 * on read. The set is converted to and from text with the Serializer helper, and empty or
 * unreadable input gives an empty set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
namespace Welnovel.Panel.UI.Pages
{
	[Serializable]
	public class GraphSetting : NotifyPropertyChanged
	{
		private bool _isActive = true;
		private string _name;

		public bool IsActive
		{
			get { return _isActive; }
			set {
                SetProperty(ref _isActive, value, "IsActive"); 
            }
		}

		public string Name
		{
			get { return _name; }
			set {
                SetProperty(ref _name, value, "Name");
            }
		}
	}

	[Serializable]
	public class GraphSettings
	{
		private readonly List<GraphSetting> _settings = new List<GraphSetting>();

		public GraphSetting this[string index]
		{
			get
			{
				// Names are matched with string.Equals, which is exact and case-sensitive.
				var result = _settings.FirstOrDefault(kv => string.Equals(kv.Name, index));
				if (result == null)
				{
					// A read never returns null: an unknown name gets a new active entry that
					// stays in the list.
					result = new GraphSetting {Name = index};
					_settings.Add(result);
				}
				return result;
			}
			set
			{
				var result = _settings.FirstOrDefault(kv => string.Equals(kv.Name, index));
				if (result == null)
				{
					result = value;
					result.Name = index;
					_settings.Add(result);
				}
				else
				{
					// The replacement is removed and re-added, so it moves to the end of the list,
					// and the incoming object's Name is overwritten with the key.
					_settings.Remove(result);
					value.Name = index;
					_settings.Add(value);
				}
			}
		}

		public List<GraphSetting> Settings
		{
			// Returns the live list, so changes made through it are seen by the indexer.
			get { return _settings; }
		}

		#region Serialize/UnSerialize

		public static GraphSettings Deserialize(string source)
		{
			if (string.IsNullOrEmpty(source))
				return new GraphSettings();

			try
			{
				// Any exception here yields an empty set, so a corrupt stored string resets every
				// graph to the default active state.
				return Serializer.DeserializeFromString<GraphSettings>(source, null);
			}
			catch(System.Exception)
			{
				return new GraphSettings();
			}
		}

		public string Serialize()
		{
			return Serializer.SerializeToStrig(this, null);
		}

		#endregion Serialize/UnSerialize
	}
}
