/*
 * Code-behind for a library page. It collects document files and lesson index pages, using network
 * share folders when they exist and NavigatorHelper's local folders otherwise. These become
 * LibraryItem entries, which are shown as two panels of expanders grouped by folder, each holding
 * link buttons. Filtering rebuilds both panels from the full list. The view switch changes
 * orientation and expansion and saves the choice in BrowserSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace Browser
{
	/// <summary>
	/// Interaction logic for PageLessons.xaml
	/// </summary>
	public partial class PageLessons : Page, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) 
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// The full, unfiltered list that the filter and shelf building start from.
		/// </summary>
		public List<LibraryItem> LibraryItems
		{
			get { return _libraryItems; }
			set
			{
				_libraryItems = value;
				OnPropertyChanged("LibraryItems");
			}
		}

		private bool _isLibraryVisible;
		public bool IsLibraryVisible
		{
			get { return _isLibraryVisible; }
			set
			{
				_isLibraryVisible = value;
				OnPropertyChanged("IsLibraryVisible");
			}
		}

		private string _currentUser;
		public string CurrentUser
		{
			get { return _currentUser; }
			set
			{
				_currentUser = value;
				OnPropertyChanged("CurrentUser");
			}
		}

		private bool _isExpand;
		public bool IsExpand
		{
			get { return _isExpand; }
			set
			{
				_isExpand = value;
				OnPropertyChanged("IsExpand");
			}
		}

		/// <summary>
		/// Per-language folders on a network share. CreateLibrary uses each one only when
		/// Directory.Exists finds it, and falls back to the local folder otherwise.
		/// </summary>
		private readonly string _pathDocsInWelnovel = Path.Combine(@"\\files.example\Groups\g08018\_ИЛ\Документация\Руководства по эксплуатации", NavigatorHelper.Lang);
		private readonly string _pathLessonsInWelnovel = Path.Combine(@"\\files.example\Groups\g08018\_ИЛ\Уроки", NavigatorHelper.Lang);
		/// <summary>
		/// Starts non-null so that CreateLibrary can call AddRange without creating the list first.
		/// </summary>
		private List<LibraryItem> _libraryItems = new List<LibraryItem>();

		public PageLessons()
		{
			InitializeComponent();
			// When a "software" folder exists under PathDocs, the constructor returns at this
			// point, so no library is built and the saved view state is not applied.
			if (Directory.Exists(Path.Combine(NavigatorHelper.PathDocs, "software")))
			{
				return;
			}
			CreateLibrary();
			IsExpand = BrowserSettings.Instance.IsLibraryExpand;
			LibraryViewSwitch(IsExpand);
		}

		private void CreateLibrary()
		{
			// GetItems returns null for a missing folder, which is why each result is checked
			// before it is added. Documents go in before lessons.
			var docs = GetItems(Directory.Exists(_pathDocsInWelnovel) ? _pathDocsInWelnovel : NavigatorHelper.PathDocs, false);
			if (docs != null)
			{
				LibraryItems.AddRange(docs);
			}
			var lessons = GetItems(Directory.Exists(_pathLessonsInWelnovel) ? _pathLessonsInWelnovel : NavigatorHelper.PathLessons, true);
			if (lessons != null)
			{
				LibraryItems.AddRange(lessons);
			}
			CreateShelf(LibraryItems.Where(i => !i.IsLesson).ToList(), Bookshelfs);
			CreateShelf(LibraryItems.Where(i => i.IsLesson).ToList(), VideoLessons);
		}

		/// <summary>
		/// Lists files recursively: every file for documents, only index.html for lessons. Files
		/// with fewer path segments come first. The group is the first folder below the root path;
		/// SubGroup is set only when the item folder differs from the group. For example, R\01
		/// Manuals\02 Devices\05 Guide.pdf gives group "01 Manuals", subgroup "02 Devices" and name
		/// "05 Guide". R\03 Basics\07 Intro\index.html gives group "03 Basics", no subgroup and
		/// name "07 Intro".
		/// </summary>
		private static IEnumerable<LibraryItem> GetItems(string path, bool isLessons)
		{
			if (!Directory.Exists(path))
			{
				return null;
			}
			var items = new List<LibraryItem>();
			var patternFiles = isLessons ? "index.html" : "*.*";
			var directories = Directory.GetFiles(path, patternFiles, SearchOption.AllDirectories)
				.OrderBy(s => s.Split('\\').Length)
				.ToArray();
			foreach (var d in directories)
			{
				// Removing the root prefix leaves a relative path whose first segment is the group
				// folder.
				var group = d.Replace(path + "\\", "").Split('\\')[0];
				var subGroup = string.Empty;
				var name = string.Empty;
				var title = string.Empty;
				var item = string.Empty;
				if (!isLessons)
				{
					name = Path.GetFileNameWithoutExtension(d);
					// For a document, the item is the folder that holds the file.
					item = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(d));
				}
				else
				{
					// For a lesson, the display name is the folder that holds index.html, and the
					// item is that folder's parent.
					var parentFolder = Path.GetDirectoryName(d);
					title = Path.GetFileName(parentFolder);
					item = Path.GetFileName(Path.GetDirectoryName(parentFolder));
				}
				if (item == null)
				{
					continue;
				}
				var name2 = !isLessons ? name : title;
				if (item != @group)
				{
					subGroup = item;
				}
				var libraryItem = new LibraryItem
				{
					Group = group,
					SubGroup = subGroup,
					Name = name2,
					Path = d,
					IsLesson = isLessons
				};
				items.Add(libraryItem);
			}
			return items;
		}

		/// <summary>
		/// Clears the panel, then adds one expander per group. Each group shows a caption for each
		/// non-empty subgroup, followed by that subgroup's buttons; entries with an empty subgroup
		/// get buttons with no caption. A leading two-digit prefix and a space are removed from
		/// displayed group, subgroup and item names, so "01 Manuals" is shown as "Manuals".
		/// </summary>
		private void CreateShelf(List<LibraryItem> library, WrapPanel panel)
		{
			panel.Children.Clear();
			foreach (var group in library.GroupBy(g => g.Group).ToList())
			{
				var name = Regex.Replace(group.Key, @"^\d\d ", "", RegexOptions.IgnoreCase);
				var expander = new Expander
				{
					Margin = new Thickness(0, 0, 16, 16),
					Header = name
				};
				var itemStack = new StackPanel
				{
					Margin = new Thickness(24, 8, 0, 0)
				};
				expander.Content = itemStack;
				var libraryBySubGroups = library.Where(i => i.Group == @group.Key).ToList();
				foreach (var subgroup in libraryBySubGroups.GroupBy(g => g.SubGroup).ToList())
				{
					var libraryByItems = libraryBySubGroups.Where(g => g.SubGroup == subgroup.Key).ToList();
					if (!string.IsNullOrEmpty(subgroup.Key))
					{
						var block = new TextBlock
						{
							Text = Regex.Replace(subgroup.Key, @"^\d\d ", "", RegexOptions.IgnoreCase),
							Margin = new Thickness(0, 6, 0, 0)
						};
						itemStack.Children.Add(block);
					}
					foreach (var itm in libraryByItems)
					{
						var button = new Button
						{
							Content =
								Regex.Replace(itm.Name, @"^\d\d ", "", RegexOptions.IgnoreCase),
							Style = (Style)FindResource("ButtonHyperlink"),
							HorizontalContentAlignment = HorizontalAlignment.Left,
							Tag = itm.Path,
							MaxWidth = 300
						};
						if (!itm.IsLesson)
						{
							button.Click += OpenDoc;
						}
						else
						{
							button.Click += OpenLesson;
						}
						itemStack.Children.Add(button);
					}

				}
				panel.Children.Add(expander);
			}
		}

		private void OpenDoc(object sender, RoutedEventArgs routedEventArgs)
		{
			var button = (Button) sender;
			var docPath = button.Tag.ToString();
			// The test is case-sensitive, so only a lowercase ".pdf" extension goes to the shell.
			// Every other file opens in the shared manual page.
			if (Path.GetExtension(docPath) == ".pdf")
			{
				Process.Start(docPath);
				return;
			}
			if (NavigatorHelper.Manuals == null)
			{
				NavigatorHelper.Manuals = new PageManuals(docPath);
			}
			NavigatorHelper.Manuals.OpenDocument(docPath);
			// Records the opened file in the manual page's history at page 1 before that page is
			// shown.
			NavigatorHelper.Manuals.HistoryPointsList.Add(new HistoryPoint { FileName = docPath, Page = 1 });
			if (NavigationService != null)
			{
				NavigationService.Navigate(NavigatorHelper.Manuals);
			}
		}

		private static void OpenLesson(object sender, RoutedEventArgs routedEventArgs)
		{
			var button = (Button) sender;
			// The Tag holds a full path. When that path is rooted, Path.Combine returns it
			// unchanged and PathDocs has no effect.
			var lessonPath = Path.Combine(NavigatorHelper.PathDocs, button.Tag.ToString());
			if (!File.Exists(lessonPath))
			{
				return;
			}
			Process.Start(lessonPath);
		}

		private void GoToYouTube(object sender, RoutedEventArgs e)
		{
			// The shell opens the channel page in the default web browser.
			Process.Start(@"https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
		}

		private void BackClick(object sender, RoutedEventArgs e)
		{
			if (NavigationService != null)
			{
				NavigationService.GoBack();
			}
		}

		/// <summary>
		/// Case-insensitive substring match on Name only; group and subgroup names are not
		/// searched. The filter always runs on the full LibraryItems list, so clearing the box
		/// brings every entry back.
		/// </summary>
		private void LibraryFilter(object sender, TextChangedEventArgs e)
		{
			var textBox = (TextBox) sender;
			var filterString = textBox.Text.ToLower();
			var library = LibraryItems.Where(i => i.Name.ToLower().Contains(filterString)).ToList();
			CreateShelf(library.Where(i => !i.IsLesson).ToList(), Bookshelfs);
			CreateShelf(library.Where(i => i.IsLesson).ToList(), VideoLessons);
		}

		private void LibraryViewSwitchClick(object sender, RoutedEventArgs e)
		{
			// Toggles the view, applies it, then saves it so the constructor can restore it next
			// time.
			IsExpand = !IsExpand;
			LibraryViewSwitch(IsExpand);
			BrowserSettings.Instance.IsLibraryExpand = IsExpand;
		}

		/// <summary>
		/// Expanded view lays the groups out horizontally with every expander open. Compact view
		/// stacks them vertically and collapses them. Children are matched by type name, and
		/// CreateShelf adds only expanders to these panels.
		/// </summary>
		private void LibraryViewSwitch(bool isExpand)
		{
			if (isExpand)
			{
				Bookshelfs.Orientation = Orientation.Horizontal;
				VideoLessons.Orientation = Orientation.Horizontal;
			}
			else
			{
				Bookshelfs.Orientation = Orientation.Vertical;
				VideoLessons.Orientation = Orientation.Vertical;
			}
			foreach (var child in Bookshelfs.Children)
			{
				if (child.GetType().Name == "Expander")
				{
					((Expander)child).IsExpanded = isExpand;
				}
			}
			foreach (var child in VideoLessons.Children)
			{
				if (child.GetType().Name == "Expander")
				{
					((Expander)child).IsExpanded = isExpand;
				}
			}
		}
	}

	/// <summary>
	/// One library file. Group and SubGroup hold folder names as they are on disk, with any numeric
	/// prefix, Name is the display name before the prefix is removed, and Path is the full file
	/// path.
	/// </summary>
	public class LibraryItem
	{
		public string Group { get; set; }
		public string SubGroup { get; set; }
		public string Name { get; set; }
		public string Path { get; set; }
		public bool IsLesson { get; set; }
	}

	/// <summary>
	/// Holds a name with two whole-number percentages, one for pass and one for score.
	/// </summary>
	public class LearnStatus
	{
		public string Name { get; set; }
		public int PercentPass { get; set; }
		public int PercentScore { get; set; }
	}
}
