/*
 * Builds a PassportInfo from a binary stream by reading its fields in a fixed order: two bools, a
 * byte, a string, a date, two strings and two doubles. The parameterless constructor sets only
 * ShouldBeApplied to false.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using System.IO;

namespace Welnovel.Analytic31.PipePanelConnection
{
    public class PassportInfoPipe : PassportInfo 
    {
        public PassportInfoPipe(Stream stream)
        {
            this.ShouldBeApplied = stream.ReadBool();
            this.ModifyChromatogramName = stream.ReadBool();
            // Stream.ReadByte returns -1 at end of stream, which this cast turns into 255.
            this.Purpose = (byte)stream.ReadByte();
            this.Analyst = stream.ReadString();
            this.SamplingDate = stream.ReadDateTime();
            this.SampleName = stream.ReadString();
            this.SamplingPlace = stream.ReadString();
            this.SampleVolume = stream.ReadDouble();
            this.SampleDilution = stream.ReadDouble();
    
        }

        public PassportInfoPipe()
        {
            ShouldBeApplied = false;
        }
    }

}
