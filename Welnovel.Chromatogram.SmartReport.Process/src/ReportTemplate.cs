/*
 * Base for report templates: subclasses supply the bytes, id and name. The base class classifies a
 * template as master or slave by searching its opening bytes for a marker comment.
 */
using System;
using System.Linq;
using System.Text;

namespace Welnovel.Chromatogram.SmartReport.Process
{
    public abstract class ReportTemplate
    {
        public abstract byte[] Data { get; }
        public abstract string Id { get; }
        public abstract string Name { get; }
        public string DefaultSettings
        {
            get; protected set;
        }

        public bool IsSlave
        {
            get
            {
                if (Data == null || Data.Length == 0)
                {
                    return false;
                }
                // Only the first 1000 bytes, or fewer for a short template, are decoded as UTF-8
                // and searched case-insensitively for //Slave. Null or empty data is never treated
                // as a slave.
                string data = Encoding.UTF8.GetString(Data.Take(Math.Min(1000, Data.Length)).ToArray());
                return data.IndexOf("//Slave", StringComparison.InvariantCultureIgnoreCase) > 0;
            }
        }

        public bool IsMaster
        {
            get
            {
                if(Data == null || Data.Length == 0)
                {
                    return false;
                }
                // This is the same check as IsSlave but for //Master, and the two are independent,
                // so one template can match both.
                string data = Encoding.UTF8.GetString(Data.Take(Math.Min(1000, Data.Length)).ToArray());
                return data.IndexOf("//Master", StringComparison.InvariantCultureIgnoreCase) > 0;
            }
        }
    }
}
