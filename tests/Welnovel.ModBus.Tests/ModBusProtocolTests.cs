/*
 * Runs a ModBus server on a free loopback port and talks to it through a master helper that sends
 * raw TCP-framed and RTU-framed requests over one connection, checking that each reply uses the
 * framing of its request. Each server test attaches handlers for the functions under test, which
 * see the parsed request and fill in data bytes or an exception code for the server to answer
 * with. The server is closed in a finally block so the port is released even when an assertion
 * fails. The last tests round-trip values through the byte converter and stream helpers.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.ModBus.Helpers;
using Xunit;

namespace Welnovel.ModBus.Tests
{
    public class ModBusProtocolTests
    {
        static ModBusProtocolTests()
        {
            // Set in the static constructor so it holds before any test builds a server.
            EventsLogger.CreateFile = false;
        }

        [Fact]
        public void TcpAndRtuRequestsAreAnsweredEachInItsOwnFraming()
        {
            var port = Master.FreePort();
            var modBus = new ModBus(new Server { Ip = IPAddress.Loopback, Port = port });
            ModBusReadWriteEventArgs request = null;
            modBus.OnReadHoldingRegisters += (s, e) =>
            {
                request = e;
                // Four data bytes answer the two requested registers, so both replies carry a byte
                // count of 4.
                e.DataBytes = new byte[] { 0x12, 0x34, 0x56, 0x78 };
            };
            try
            {
                using (var master = new Master(port))
                {
                    // Transaction 0x0102, unit 5, function 3, address 0x0010 = 16, quantity 2,
                    // which is what the handler sees in the assertions below.
                    var tcpReply = master.Send(Master.Tcp(0x0102, 5, 3, 0x00, 0x10, 0x00, 0x02));
                    // The transaction id is echoed and the length field 7 counts unit, function,
                    // byte count and the four data bytes.
                    Assert.Equal(new byte[] { 0x01, 0x02, 0, 0, 0, 7, 5, 3, 4, 0x12, 0x34, 0x56, 0x78 }, tcpReply);
                    Assert.Equal(5, request.DeviceId);
                    Assert.Equal(16, request.Address);
                    Assert.Equal(2, request.Quantity);

                    // A standard RTU frame: device 1, read one register at 0, CRC 84 0A.
                    var rtuReply = master.Send(new byte[] { 1, 3, 0, 0, 0, 1, 0x84, 0x0A });
                    // The RTU reply carries no TCP header, and the helper appends the CRC to the
                    // same unit, function, count and data.
                    Assert.Equal(Master.Rtu(1, 3, 4, 0x12, 0x34, 0x56, 0x78), rtuReply);
                    Assert.Equal(1, request.DeviceId);
                }
            }
            finally
            {
                modBus.Close();
            }
        }

        [Fact]
        public void UnservedFunctionAndShortReadAnswerExceptionsAndBadCrcGetNoAnswer()
        {
            var port = Master.FreePort();
            var modBus = new ModBus(new Server { Ip = IPAddress.Loopback, Port = port });
            // Every read of holding registers is answered with this exception code instead of
            // data.
            modBus.OnReadHoldingRegisters += (s, e) => e.ModBusException = ModBusParser.ERROR_ILLEGAL_DATA_ADDRESS;
            try
            {
                using (var master = new Master(port))
                {
                    // No handler is attached for function 4, and the answer is the
                    // illegal-function exception; the length 3 counts unit, error function and
                    // code.
                    Assert.Equal(new byte[] { 0, 1, 0, 0, 0, 3, 9, ModBusParser.FUNC_ERROR, ModBusParser.ERROR_ILLEGAL_FUNCTION },
                        master.Send(Master.Tcp(1, 9, 4, 0, 0, 0, 1)));
                    Assert.Equal(new byte[] { 0, 2, 0, 0, 0, 3, 9, ModBusParser.FUNC_ERROR, ModBusParser.ERROR_ILLEGAL_DATA_ADDRESS },
                        master.Send(Master.Tcp(2, 9, 3, 0, 0, 0, 1)));

                    // A frame whose CRC is wrong is neither ModBus TCP nor RTU: no answer, so the
                    // next answer read is that of the following request.
                    var badCrc = Master.Rtu(9, 4, 0, 0, 0, 1);
                    // Flipping the last byte spoils the CRC while leaving the rest of the frame
                    // intact.
                    badCrc[badCrc.Length - 1] ^= 0xFF;
                    master.Write(badCrc);
                    // The pause keeps the bad frame apart from the next request on the wire.
                    Thread.Sleep(300);
                    Assert.Equal(Master.Rtu(9, ModBusParser.FUNC_ERROR, ModBusParser.ERROR_ILLEGAL_DATA_ADDRESS),
                        master.Send(Master.Rtu(9, 3, 0, 0, 0, 1)));
                }
            }
            finally
            {
                modBus.Close();
            }
        }

        [Fact]
        public void WritesHandOnOnlyTheValuesAndAnswerAddressAndQuantityOrValue()
        {
            var port = Master.FreePort();
            var modBus = new ModBus(new Server { Ip = IPAddress.Loopback, Port = port });
            ModBusReadWriteEventArgs request = null;
            modBus.OnWriteMultipleRegisters += (s, e) => request = e;
            modBus.OnWriteSingleRegister += (s, e) => request = e;
            try
            {
                using (var master = new Master(port))
                {
                    // The write-multiple reply echoes only address 0 and quantity 2, without the
                    // byte count or values.
                    Assert.Equal(Master.Tcp(1, 7, ModBusParser.FUNC_WRITE_MULTIPLE_REGISTER, 0, 0, 0, 2),
                        master.Send(Master.Tcp(1, 7, ModBusParser.FUNC_WRITE_MULTIPLE_REGISTER, 0, 0, 0, 2, 4, 0x11, 0x22, 0x33, 0x44)));
                    // The byte count 4 from the request is not part of the handed-on values.
                    Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44 }, request.DataBytes);

                    // An RTU write of two registers at address 0: its CRC stays out of the values.
                    Assert.Equal(Master.Rtu(1, ModBusParser.FUNC_WRITE_MULTIPLE_REGISTER, 0, 0, 0, 2),
                        master.Send(Master.Rtu(1, ModBusParser.FUNC_WRITE_MULTIPLE_REGISTER, 0, 0, 0, 2, 4, 0x55, 0x66, 0x77, 0x88)));
                    Assert.Equal(new byte[] { 0x55, 0x66, 0x77, 0x88 }, request.DataBytes);

                    var single = Master.Rtu(1, ModBusParser.FUNC_WRITE_SINGLE_REGISTER, 0, 5, 0x12, 0x34);
                    // A single-register write is answered with the request itself.
                    Assert.Equal(single, master.Send(single));
                    // Address bytes 0, 5 give address 5.
                    Assert.Equal(5, request.Address);
                }
            }
            finally
            {
                modBus.Close();
            }
        }

        [Fact]
        public void TwoValuesOfOneBufferReadAtTheirOwnStartIndexes()
        {
            // Eight bytes: the first value occupies indexes 0 to 3 and the second 4 to 7.
            var buffer = ModBusBitConverter.GetBytes(0x11223344).Concat(ModBusBitConverter.GetBytes(0x55667788)).ToArray();
            Assert.Equal(0x11223344, ModBusBitConverter.ToInt32(buffer, 0));
            // Reading at index 4 must give the second value, not the first again.
            Assert.Equal(0x55667788, ModBusBitConverter.ToInt32(buffer, 4));
        }

        [Fact]
        public void StringOfSeveralByteCharactersReadsBackWithTheValueAfterIt()
        {
            var stream = new MemoryStream();
            // The written string must take up exactly its own bytes, or the int written after it
            // would be read from the wrong position.
            stream.WriteValue("Привет");
            stream.WriteValue(7);
            stream.Position = 0;
            // Each object starts with a value of the type to read back, and ReadValue replaces it
            // by ref.
            object text = "Привет", number = 0;
            stream.ReadValue(ref text);
            stream.ReadValue(ref number);
            Assert.Equal("Привет", text);
            Assert.Equal(7, number);
        }

        [Fact]
        public void EnumReadsBackAsTheValueWritten()
        {
            var stream = new MemoryStream();
            stream.WriteValue(FileAccess.Write);
            stream.Position = 0;
            // The starting value differs from the written one, so the assertion proves a value was
            // actually read.
            object access = FileAccess.Read;
            stream.ReadValue(ref access);
            Assert.Equal(FileAccess.Write, access);
        }
    }
}
