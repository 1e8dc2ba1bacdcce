/*
 * Compresses a file with gzip into a new temporary folder, then opens a MAPI mail dialog with the
 * text and that archive attached, addressed to a fixed support recipient. Failures go to StaticLog
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Welnovel.Analytic31.CommonClasses.Properties;

namespace Welnovel.Analytic31.CommonClasses
{
	public static class Mail
	{
		public static void CompressAndSend(string text, string program, string fileName)
		{
			try
			{
				// A braced GUID gives each call its own folder, so repeated sends of the same file
				// do not collide.
				string tempPath = Path.GetTempPath() + Guid.NewGuid().ToString("B");
				Directory.CreateDirectory(tempPath);
				string tempFilePath = Path.Combine(tempPath, Path.GetFileName(fileName) + ".gz");
				Compress(fileName, tempFilePath);

				Send(text, program, new[] {tempFilePath});
			}
			catch (Exception e)
			{
				StaticLog.Log(e);
			}
		}

		public static void Compress(string sourceFileName, string destFileName)
		{
			if (!File.Exists(sourceFileName))
			{ return; }
			// FileShare.ReadWrite lets the source be read while another handle still has it open
			// for writing.
			using (FileStream source = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				if (source.Length > 0)
				{
					using (FileStream destination = new FileStream(destFileName, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						using (var compress = new GZipStream(destination, CompressionMode.Compress))
						{
							source.CopyTo(compress, 8192);
						}
					}
				}
			}
		}

		public static void Send(string text, string program = null, IEnumerable<string> files = null)
		{
			string fileName = null;
			var show = false;
			try
			{
				var mail = new MapiMailMessage(program, text);
				mail.Recipients.Add("support@vendor.example", Resources.Mail_Send_Лабороатория_ПОиВТ);

				if (files != null)
				{
					foreach (var file in files)
					{
						// Only the last path is kept, for the fallback below.
						fileName = file;
						mail.Files.Add(file);
					}
				}

				show = mail.ShowDialog();
			}
			catch (Exception e)
			{
				StaticLog.Log(e);
			}

			// If the dialog did not report success, or an exception was logged, the last attached
			// file goes to Utils.ShowFile instead.
			if (!show && !string.IsNullOrEmpty(fileName))
			{
				Utils.ShowFile(fileName);
			}
		}
	}
}
