/*
 * Diagnostic request frame with id 0x3, matching DiagnosticReadable. Write adds nothing, so the
 * request body is empty.
 */
using System.IO;

namespace Welnovel.Msd.Communication.Frames
{
	internal class DiagnosticWritable : IWritableFrame
	{
		public const byte Id = 0x3;

		#region Implementation of IWritableFrame

		byte IWritableFrame.Id { get { return Id; } }
		void IWritableFrame.Write(System.IO.BinaryWriter writer, FrameContext context)
		{
		}

		#endregion

	}

}
