/*
 * Plain property bags with no logic: WatchedFile and Version, which are marked [Serializable], and
 * Library, which groups lists of documents, shelves, video lessons and help sections. Dates and
 * hashes are kept as strings, so nothing here parses or checks them.
 */
using System;
using System.Collections.Generic;

namespace Browser
{
	[Serializable]
	public class WatchedFile
	{
		public string Group { get; set; }
		public string Path { get; set; }
		public string DisplayPath { get; set; }
		public string Hash { get; set; }
		public string CreationDate { get; set; }
		public string LastChange { get; set; }

		public bool IsExists { get; set; }
		public bool IsMethod { get; set; }

	}
	[Serializable]
	public class Version
	{
		public string Group { get; set; }
		public string Name { get; set; }
		public string Path { get; set; }
		public string VersionValue { get; set; }
		public string Hash { get; set; }
		public bool IsProtected { get; set; }
		public bool IsHashCorrect { get; set; }
		public bool IsCheckCompatibility { get; set; }
	}

	/// <summary>
	/// The lists are not created here, so they stay null until they are assigned.
	/// </summary>
	public class Library
	{
		public List<Document> Documents { get; set; }
		public List<BookShelf> BookShelfs { get; set; }
		public List<VideoLesson> VideoLessons { get; set; }
		public List<HelpSection> HelpSections { get; set; }
	}
	public class Document
	{
		public string Id { get; set; }
		public string Path { get; set; }
	}
	public class BookShelf
	{
		public string Path { get; set; }
		public string Name { get; set; }
	}
	public class VideoLesson
	{
		public string Topic { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Path { get; set; }
	}
	public class HelpSection
	{
		public string Id { get; set; }
		public string DocumentId { get; set; }
		public string Header { get; set; }
	}
}
