/*
 * Holds one audit entry as settable properties with no logic. The string fields stay null and Date
 * stays DateTime.MinValue until assigned.
 */
using System;
namespace Browser
{
    public class Audit
    {
        public DateTime Date { get; set; }
        public string User { get; set; }
        public string Event { get; set; }
        public string EventOriginal { get; set; }
        public string Object { get; set; }
        public string Description { get; set; }
        public string Computer { get; set; }
    }
}
