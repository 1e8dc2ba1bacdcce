/*
 * Static application log that appends timestamped one-line entries to a file under the common
 * application data folder. Writes go through InternalWrite or ErrWrite, which take a shared lock,
 * build the line and append it through a newly opened StreamWriter. While LoggerFileName is empty,
 * up to 100 entries are held in Buffer instead, and assigning a file name flushes that buffer.
 * Failures while logging are swallowed; GetLog, IsErrorMessage and GetItemLogType read entries
 * back and classify them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public static class Logger
    {
        private static readonly object Lockobject = new object();
        private const string Error = "ERROR";
        public const string ErrorDelimiter = "\t\t";
        /// <summary>
        /// Set to false to make InternalWrite and ErrWrite return at once without recording
        /// anything.
        /// </summary>
        public static bool Enable = true;
        private static readonly List<string> Buffer = new List<string>();
        public static bool FullLog { get { return true; } }
        public static bool HaveErrorMessage { get; private set; }

        private static string _loggerFileName;
        public static string LoggerFileName
        {
            get { return _loggerFileName; }
            set
            {
                _loggerFileName = value;
                // Buffer is cleared only after a non-empty name is set and the buffered lines were
                // appended successfully; otherwise the lines stay for a later attempt.
                if (String.IsNullOrEmpty(value) || !WriteBufferToFile()) return;
                Buffer.Clear();
            }
        }

        [Localizable(false)]
        public static string RootFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                        + "\\Welnovel\\ASHeadSpacePlugin"; }
        }

        [Localizable(false)]
        static Logger()
        {
            // Runs after the static field initializers, so Buffer exists when this assignment
            // flushes it; the file is named from the local time at which the class is first used.
            LoggerFileName = RootFolder + "\\log" + "\\" + GenerateLoggerFileName();
        }

        public static string GenerateLoggerFileName()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".log";
        }

        private static StreamWriter GetStreamWriter()
        {
            string tmpDirectoryName = Path.GetDirectoryName(LoggerFileName);
            if (!Directory.Exists(tmpDirectoryName))
                Directory.CreateDirectory(tmpDirectoryName);
            return new StreamWriter(LoggerFileName, true);
        }

        private static StreamReader GetStreamReader(string fileName)
        {
            string tmpDirectoryName = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(tmpDirectoryName))
                Directory.CreateDirectory(tmpDirectoryName);
            return new StreamReader(fileName, true);
        }

        public static List<string> GetLog(string fileName)
        {
            // With a null or empty name, the live Buffer itself is returned, not a copy, but only
            // if LoggerFileName equals that same value; otherwise an empty list is returned.
            if (String.IsNullOrEmpty(fileName))
            {
                if (LoggerFileName != fileName)
                    return new List<string>();
                return Buffer;
            }

            List<string> result = new List<string>();
            StreamReader sr = GetStreamReader(fileName);
            // Peek returns -1 at end of file, so every line is read, including a last one without
            // a line break.
            while (sr.Peek() >= 0)
            {
                result.Add(sr.ReadLine());
            }
            sr.Close();
            sr.Dispose();
            return result;
        }

        public static List<string> GetCurLog()
        {
            return GetLog(LoggerFileName);
        }

        private static bool WriteBufferToFile()
        {
            try
            {
                StreamWriter sw = GetStreamWriter();
                foreach (string item in Buffer)
                {
                    sw.WriteLine(item);
                }
                sw.Flush();
                sw.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string Format(string message, params object[] args)
        {
            // Without arguments String.Format is still called, because params gives an empty
            // array, so a message containing a placeholder such as {0} throws FormatException; the
            // Write methods catch it and log the raw message through ErrWrite.
            if (String.IsNullOrEmpty(message))
                return message;
            if (args == null) return message;
            return String.Format(message, args);
        }

        public static void Write(string message, params object[] args)
        {
            try
            {
                InternalWrite("Internal", Format(message, args));
            }
            catch (Exception ex)
            {

                ErrWrite(message + " - " + ex, "Internal");
            }
        }

        public static string ToString(byte[] ar)
        {
            if (ar == null) return "null";
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("ar[{0}] = ", ar.Length));
            foreach (byte b in ar)
            {
                // Each byte becomes two lowercase hex digits and a space, e.g. {1, 255} gives
                // "ar[2] = 01 ff ".
                sb.AppendFormat("{0:x2} ", b);
            }
            return sb.ToString();
        }

        public static void Write(byte[] ar)
        {
            try
            {
                InternalWrite("DATA", ToString(ar));
            }
            catch (Exception ex)
            {

                ErrWrite("Ошибка записи даты " + ex, "public static void Write(byte[] ar)");
            }
           
        }

        public static void FullWrite(string message, params object[] args)
        {
            try
            {
                InternalWrite("Internal", Format(message, args), true);
            }
            catch (Exception ex)
            {
                
                ErrWrite(message + " - " + ex, "Internal");
            }
            
        }

        [Localizable(false)]
        public static void PanelWrite(string message, params object[] args)
        {
            try
            {
                InternalWrite("PANEL", Format(message, args));
            }
            catch (Exception ex)
            {

                ErrWrite(message + " - " + ex, "PANEL");
            }

        }
        [Localizable(false)]
        private static void InternalWrite(string type, string message, bool full=false)
        {
            if (!Enable) return;
            try
            {
                lock (Lockobject)
                {
                    // Builds lines such as "[PANEL] 09:15:02.1234567\tmessage"; the bracketed type
                    // is what GetItemLogType later extracts.
                    string msg = String.Format("[{0}] ", type) + DateTime.Now.TimeOfDay + (full ? "\t" + message : Prepare(message));
                    // Buffering happens only while no file name is set; once 100 entries are held,
                    // further lines fall through to the file branch, which skips a null name.
                    if (String.IsNullOrEmpty(LoggerFileName) && Buffer.Count < 100)
                    {
                        Buffer.Add(msg);
                        return;
                    }
                    if (LoggerFileName != null)
                        using (StreamWriter sw = GetStreamWriter())
                        {
                            sw.WriteLine(msg);
                        }
                }
            }
            catch (Exception ) { }
        }
        [Localizable(false)]
        public static void ErrWrite(Exception ex, string func="")
        {
            ErrWrite(ex.ToString(), func);
        }

        public static string LastError { get; private set; }

        [Localizable(false)]
        public static void ErrWrite(string message, string func)
        {
            if (!Enable) return;
            try
            {
                lock (Lockobject)
                {
                    // The error flag and LastError are updated even when the line ends up buffered
                    // or dropped.
                    HaveErrorMessage = true;
                    LastError = message;
                    string msg = DateTime.Now.TimeOfDay + PrepareError(message, func);
                    if (String.IsNullOrEmpty(LoggerFileName) && Buffer.Count < 100)
                    {
                        Buffer.Add(msg);
                        return;
                    }
                    if (LoggerFileName == null) 
                        return;
                    StreamWriter sw = GetStreamWriter();
                    sw.WriteLine(msg);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch 
            {

            }
        }
        [Localizable(false)]
        public static string Prepare(this string source)
        {
            if (String.IsNullOrEmpty(source)) return "\t";
            // Windows line breaks are replaced first so each \r\n becomes one tab, not two; the
            // result always starts with a tab.
            return "\t" + source.Replace("\r\n", "\t").Replace("\n", "\t");
        }
        [Localizable(false)]
        public static string PrepareError(this string source, string place)
        {
            // E.g. message "boom" at place "Init" gives "\tERROR in (Init)\t\t\tboom": the two
            // delimiter tabs plus the tab that Prepare adds.
            return String.Format("\t{0} in ({1}){2}{3}", Error, place, ErrorDelimiter, Prepare(source));
        }

        public static bool IsErrorMessage(string item)
        {
            // Matches ERROR anywhere in the line, ordinally and case-sensitively, so an ordinary
            // entry whose text contains that word also counts.
            return item.IndexOf(Error, StringComparison.Ordinal) >= 0;
        }

        public static string GetItemLogType(string item)
        {
            if (String.IsNullOrEmpty(item)) return null;
            int indexBegin = item.IndexOf('[');
            int indexEnd = item.IndexOf(']');
            // Uses the first '[' and the first ']'. If either is missing or ']' comes first, the
            // difference is below 1 and null is returned. Error entries start with the time rather
            // than a bracketed type, so they give null unless their text contains brackets.
            if (indexEnd - indexBegin < 1)
                return null;

            return item.Substring(indexBegin + 1, indexEnd - indexBegin - 1);
        }
    }

}
