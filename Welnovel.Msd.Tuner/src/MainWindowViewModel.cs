/*
 * Backs the main window: tracks the selected property in the full and favourites lists, toggles
 * and removes favourites through Globals.FavProperties, and keeps a read-only flag and the window
 * title in step with messages it subscribes to on construction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.PropertyGrid;
using MessageBox = System.Windows.MessageBox;

namespace Welnovel.Msd.Tuner {
	internal class MainWindowViewModel : NotifyPropertyChanged,ISubscriber<bool>,ISubscriber<KeyValuePair<string,Tune>> {
		PropertyItem _selectedAllProperty;
		/// <summary>
		/// Also raising IsFavProperty makes a bound favourite toggle refresh whenever the selection
		/// changes.
		/// </summary>
		public PropertyItem SelectedAllProperty { get { return _selectedAllProperty; } set { SetProperty(ref _selectedAllProperty,value,"SelectedAllProperty","IsFavProperty"); } }
		
		public bool IsFavProperty {
			get {return Globals.FavProperties.Contains(SelectedAllProperty);}
			set {
				// Passes the toggle state to Keep for the current selection, then raises the
				// change itself because no backing field is set.
				Globals.FavProperties.Keep(SelectedAllProperty,value);
				RaisePropertyChanged("IsFavProperty");
			}
		}
		
		PropertyItem _selectedFavProperty;
		public PropertyItem SelectedFavProperty { get { return _selectedFavProperty; } set { SetProperty(ref _selectedFavProperty,value); } }
		public ICommand RemoveFavProperty {
			// A new command is built on each read; it is enabled only while a favourite is
			// selected.
			get {return new Command(obj=>Globals.FavProperties.Keep(SelectedFavProperty,false),
		                        obj=>SelectedFavProperty!=null);}
		}
		
		bool _isReadOnly;
		public bool IsReadOnlyProperties {
			get {return _isReadOnly;}
			private set {SetProperty(ref _isReadOnly,value);}
		}
		/// <summary>
		/// The message value is ignored; the flag is recomputed from Globals.CanMsdRecieve, so
		/// properties are read-only whenever receiving is not possible.
		/// </summary>
		void ISubscriber<bool>.HandleMessage(bool message,object topic) {IsReadOnlyProperties=!Globals.CanMsdRecieve;}
		
		
		string _title;
		/// <summary>
		/// A null or empty name yields the bare resource title; a name such as "Motor" gives "Motor
		/// - " followed by that title.
		/// </summary>
		public string Title { get {return _title;} private set {SetProperty(ref _title,
		                                                              String.IsNullOrEmpty(value)?Properties.Resources.Msg_Title:value+" - "+Properties.Resources.Msg_Title);} }
		
		/// <summary>
		/// The key of the published pair becomes the title prefix.
		/// </summary>
		void ISubscriber<KeyValuePair<string,Tune>>.HandleMessage(KeyValuePair<string,Tune> tune,object topic) {Title=tune.Key;}
		
		public MainWindowViewModel() {
			// Shows the bare title until a tune message arrives.
			Title=null;
			// Only messages on the "CanMsdRecieve" topic reach the bool handler.
			MessageAggregator.Subscribe<bool>(this,"CanMsdRecieve");
			MessageAggregator.Subscribe<KeyValuePair<string,Tune>>(this);
		}
	}
}
