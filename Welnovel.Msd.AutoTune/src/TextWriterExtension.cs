/*
 * Writes tab-separated debug text files. Create returns a real file writer only when forced or
 * when the "debug_tune" command-line key is present, and a null writer otherwise, so the writing
 * helpers can be called without checks.
 */
using Welnovel.Msd.Communication.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication;

namespace Welnovel.Msd.AutoTune
{
	public static class TextWriterExtension
	{
		public static TextWriter Create(string path, bool force = false)
		{
			if (!force && !CommandLineParser.HasKey("debug_tune"))
				return StreamWriter.Null;

			// A path without an extension gets ".txt", and a relative path goes under
			// CommonApplicationData\Welnovel\Tuner, so "scan" becomes ...\Welnovel\Tuner\scan.txt.
			if (!Path.HasExtension(path))
				path = path + ".txt";

			if (!Path.IsPathRooted(path))
				path = Path.Combine(Environment.GetFolderPath(
					Environment.SpecialFolder.CommonApplicationData), "Welnovel", "Tuner", path);

			var root = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(root) && !Directory.Exists(root))
				Directory.CreateDirectory(root);

			// Overwrites any existing file instead of appending.
			return new StreamWriter(path, false, Encoding.Default, 4096); // buffer 4096.
		} // end of method.

		public static TextWriter WriteSeparator(this TextWriter writer)
		{ writer.Write('\t'); return writer; }

		/// <summary>
		/// Every item, including the last, is followed by a tab; doubles that IsFinite rejects are
		/// written as empty cells.
		/// </summary>
		public static TextWriter WriteSeparated(this TextWriter writer, object item)
		{
			if (item is double && !((double)item).IsFinite())
				item = null;
			writer.Write(item);
			writer.WriteSeparator();
			return writer;
		} // end of method.

		public static TextWriter WriteSeparatedLine(this TextWriter writer, IEnumerable<object> items)
		{
			foreach (var item in items)
				writer.WriteSeparated(item);
			writer.WriteLine();
			return writer;
		} // end of method.

		/// <summary>
		/// Failures other than disposal are retried after sleeps of 0, 100, 200, 300 and 400 ms for
		/// the default five attempts; once all attempts fail, or when attempts is zero, a
		/// TimeoutException is thrown.
		/// </summary>
		public static TextWriter RetryFlush(this TextWriter writer, int attempts = 5)
		{
			for (var i = 0; i < attempts; i++)
				try
				{
					writer.Flush();
					return writer;
				}
				catch (ObjectDisposedException) { throw; }
				catch { Thread.Sleep(100 * i); }
			throw new TimeoutException();
		} // end of method.
	} // end of class.
} // end of namespace.
