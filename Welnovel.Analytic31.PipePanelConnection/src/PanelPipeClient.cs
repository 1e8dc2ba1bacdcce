/*
 * Talks to a panel process over a local named pipe in request-reply form. Each call puts a
 * one-byte command code, and any payload, into a shared 1 MiB send buffer. Transaction then does
 * one write and one read, and the reply is parsed from a shared 1 MiB receive buffer. Connect
 * opens the pipe and starts a PanelPipeServer on a uniquely suffixed name. It sends that name with
 * AnalyticIDw so the peer can push notification bytes back, and this class re-raises them as its
 * own events. lockBuffer keeps filling, exchange and parsing together; lock(this) serialises pipe
 * use against Disconnect.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Text;
using System.IO;

namespace Welnovel.Analytic31.PipePanelConnection
{
    public class PanelPipeClient
    {
        /// <summary>
        /// Each request starts with one of these codes in sendBuffer[0]. Some codes only ask for
        /// data and others carry a payload after them.
        /// </summary>
        public const byte ID = 0;
        public const byte IsAnalys = 1;
        public const byte MSDFileName = 2;
        public const byte HaveMsd = 3;
        public const byte AnalyticIDw = 4;
        public const byte StateText = 5;
        public const byte StateXMLr = 6;
        public const byte StateXMLw = 7;
        public const byte Enviroment = 8;
        public const byte Channels = 9;
        public const byte Count = 10;
        public const byte AnalyseDuration = 11;
        public const byte AnalyseTime = 12;
        public const byte DeviceNumber = 13;
        public const byte Stage = 14;
        public const byte Show = 15;
        public const byte ForceStart = 16;
        public const byte ForceStop = 17;
        public const byte IsPlannerActive = 18;
        public const byte PlannerFileName = 19;
        public const byte IterationsGroupLength = 20;
        public const byte NewIteration = 21;
        public const byte ContinueCalibration = 22;

        public const byte Start = 23;
        public const byte Stop = 24;
        public const byte Info = 25;
        public const byte ProcessId = 26;
        public const byte ChromatogramPurpose = 27;
        public const byte GetActiveChannelNumber = 28;
        public const byte GetPassportInfo = 29;

        public const byte StartShedulerId = 30;
        public const byte StopShedulerId = 31;
        public const byte PauseShedulerId = 32;
        public const byte ProcessCommandId = 33;

        public const byte UpdateMethod = 34;

        public const byte ResetGrad = 35;

        public const byte ModeFileName = 36;
        public const byte ShedulerState = 37;
        public const byte CalcExecuted = 38;


        /// <summary>
        /// Read by PipeException to label failures: id 9 prints as "Channels(9)". Codes missing
        /// here (29, 33, 37, 38) print as bare numbers, and MSDFileName's empty name prints as
        /// "(2)".
        /// </summary>
        public static Dictionary<byte, string> Commands = new Dictionary<byte, string>
        {
            {ID, "ID"},
            {IsAnalys, "IsAnalys"},
            {MSDFileName, ""},
            {HaveMsd, "HaveMsd"},
            {AnalyticIDw, "AnalyticIDw"},
            {StateText, "StateText"},
            {StateXMLr, "StateXMLr"},
            {StateXMLw, "StateXMLw"},
            {Enviroment, "Enviroment"},
            {Channels, "Channels"},
            {Count, "Count"},
            {AnalyseDuration, "AnalyseDuration"},
            {AnalyseTime, "AnalyseTime"},
            {DeviceNumber, "DeviceNumber"},
            {Stage, "Stage"},
            {Show, "Show"},
            {ForceStart, "ForceStart"},
            {ForceStop, "ForceStop"},
            {IsPlannerActive, "IsPlannerActive"},
            {PlannerFileName, "PlannerFileName"},
            {IterationsGroupLength, "IterationsGroupLength"},
            {NewIteration, "NewIteration"},
            {ContinueCalibration, "ContinueCalibration"},
            {Start, "Start"},
            {Stop, "Stop"},
            {Info, "Info"},
            {ProcessId, "ProcessId"},
            {ChromatogramPurpose, "ChromatogramPurpose"},
            {GetActiveChannelNumber, "GetActiveChannelNumber"},
            {StartShedulerId, "StartSheduler"},
            {StopShedulerId, "StopSheduler"},
            {PauseShedulerId, "PauseSheduler"},
            {UpdateMethod, "UpdateMethod"},
            {ResetGrad, "ResetGrad"},
            {ModeFileName, "ModeFileName"},
        };
        /// <summary>
        /// Receives one reply per transaction, up to 1 MiB. GetData hands out streams over this
        /// array without copying it, so each new transaction overwrites what an earlier stream
        /// reads.
        /// </summary>
        private readonly byte[] _recvBuffer = new byte[1024 * 1024 ];

        /// <summary>
        /// Requests are assembled from index 0 and sent by length, so bytes left over from a longer
        /// earlier request past that length are not sent.
        /// </summary>
        readonly byte[] sendBuffer = new byte[1024*1024];
        private NamedPipeClientStream _pipeClient;
        private PanelPipeServer _server;
        public PanelPipeServer Server
        {
            get { return _server; }
        }
        public event Action ShutDown;
        public event Action Recompose;
        public event Action SessionStop;
        public event Action SessionStart;
        public event Action<Exception> Error;
        private string _pipeName;
        private bool _isConnected;
        /// <summary>
        /// Held across filling sendBuffer, the exchange and parsing of _recvBuffer so concurrent
        /// callers cannot interleave. Transaction takes lock(this) inside it.
        /// </summary>
        object lockBuffer = new object();

        public bool IsConnected
        {
            get { return _isConnected; }
        }

        /// <summary>
        /// Returns false only when the pipe connect times out after timeout milliseconds. Any other
        /// failure, including one from the AnalyticIDw request, is rethrown as a PipeException
        /// labelled with this method.
        /// </summary>
        public bool Connect(string pipeName, string serverName, int timeout = 1000)
        {
            try
            {
                _pipeName = pipeName;
                // Server name "." restricts the connection to a pipe on the local machine.
                _pipeClient = new NamedPipeClientStream(".", pipeName,
                                                        PipeDirection.InOut, PipeOptions.Asynchronous);
                _pipeClient.Connect(timeout);
                // Must be set before SetString below, because Transaction returns 0 while
                // IsConnected is false, which would leave AnalyticIDw unsent.
                _isConnected = true;
                
                _pipeClient.ReadMode = PipeTransmissionMode.Byte;
                // The callback pipe name is serverName followed by a fresh 36-character Guid, so
                // every Connect creates a differently named server.
                _server = new PanelPipeServer(serverName + Guid.NewGuid().ToString());
                _server.Error += _server_Error;
                _server.Recompose += _server_Recompose;
                _server.ShutDown += _server_ShutDown;
                _server.SessionStart += _server_Start;
                _server.SessionStop += _server_Stop;
                // Handlers are attached before the name is published, so notifications the peer
                // sends after learning it reach them. The bool reply to this request is ignored.
                SetString(AnalyticIDw, _server.ServerName);
            }
            catch (TimeoutException)
            {
                 _isConnected = false;
            }
            catch (Exception ex)
            {
                _isConnected = false;
                throw new PipeException(ex, "Connect(string pipeName)");
            }
            return _isConnected;
        }

        /// <summary>
        /// These relays pass each PanelPipeServer notification to the event of the same name here.
        /// They run on the thread that completes the server's asynchronous read.
        /// </summary>
        void _server_Stop()
        {
            if (SessionStop != null)
                SessionStop();
        }

        void _server_Start()
        {
            if (SessionStart != null)
                SessionStart();
        }

        void _server_ShutDown()
        {
            // Cleared before ShutDown is raised, so handlers that call back into the client get
            // empty transactions instead of writes to a closing pipe.
            _isConnected = false;
            if (ShutDown != null)
                ShutDown();
        }

        void _server_Recompose()
        {
            if (Recompose != null)
                Recompose();
        }

        void _server_Error(Exception ex)
        {
            if (Error != null)
                Error(ex);
        }

        /// <summary>
        /// Clears IsConnected first so Transaction refuses further exchanges, then closes the
        /// callback server, then flushes and closes the request pipe. Running under lock(this), it
        /// waits for a Transaction in progress to finish.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                lock (this)
                {
                    _isConnected = false;
                    _server.Disconnect();
                    _pipeClient.Flush();
                    _pipeClient.Close();
                    _pipeClient.Dispose();
                }
            }
            catch (PipeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PipeException(ex, "Disconnect");
            }
        }

        /// <summary>
        /// Writes the first bytesToSend bytes of sendBuffer and does a single Read into
        /// _recvBuffer, returning the number of bytes read. It returns 0 without touching the pipe
        /// when the pipe was never created, is not connected, or IsConnected was cleared by
        /// Disconnect or a shutdown notice. Callers treat 0 as no reply.
        /// </summary>
        private int Transaction(int bytesToSend)
        {
            lock (this)
            {
                int retSize = 0;
                if (_pipeClient == null)
                    return 0;

                if (!_pipeClient.IsConnected || !IsConnected)
                    return 0;

                try
                {
                    _pipeClient.Write(sendBuffer, 0, bytesToSend);
                    // One Read returns what is available up to 1 MiB. String helpers decode
                    // exactly that many bytes, while GetData exposes the whole buffer.
                    retSize = _pipeClient.Read(_recvBuffer, 0, _recvBuffer.Length);
                }
                catch (Exception ex)
                {
                    throw new PipeException(ex, "Transaction");
                }
                return retSize;
            }
        }

        public string PipeName
        {
            get { return _pipeName; }
            set { _pipeName = value; }
        }

        /// <summary>
        /// Sends only the code and decodes exactly the received bytes as UTF-16 little-endian, so a
        /// 6-byte reply gives 3 characters. An empty reply gives string.Empty.
        /// </summary>
        private string GetString(byte id)
        {
            lock (lockBuffer)
            {
                try
                {
                    string result = string.Empty;
                    sendBuffer[0] = id;
                    int size = Transaction(1);
                    if (size > 0)
                    {
                        result = Encoding.Unicode.GetString(_recvBuffer, 0, size);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    throw new PipeException(ex, id);
                }
            }
        }

        /// <summary>
        /// The request is the code followed by the UTF-16 bytes of value, so "AB" sends 1 + 4 = 5
        /// bytes. The result is the reply read as a bool, and is false when nothing came back. A
        /// null value makes GetBytes throw, which is reported as a PipeException.
        /// </summary>
        private bool SetString(byte id, string value)
        {
            lock (lockBuffer)
            {
                try
                {
                    MemoryStream ms = new MemoryStream(sendBuffer);
                    bool result = false;
                    ms.WriteByte(id);
                    byte[] bytes = Encoding.Unicode.GetBytes(value);
                    bytes.CopyTo(sendBuffer, 1);
                    if (Transaction(bytes.Length + 1) > 0)
                    {
                        result = new MemoryStream(_recvBuffer).ReadBool();
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    throw new PipeException(ex, string.Format("{0}({1})", id, value));
                }
            }
        }

        /// <summary>
        /// Two-byte request, code then value: Start with channel 3 sends 23 and 3. The reply is
        /// read as a bool, and the result is false on an empty reply.
        /// </summary>
        private bool SetData(byte id, byte value)
        {
            lock (lockBuffer)
            {
                try
                {
                    MemoryStream ms = new MemoryStream(sendBuffer);
                    bool result = false;
                    ms.WriteByte(id);
                    ms.WriteByte(value);
                    if (Transaction(2) > 0)
                    {
                        result = new MemoryStream(_recvBuffer).ReadBool();
                    }
                    return result;
                }
                catch (PipeException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new PipeException(ex);
                }
            }
        }
        /// <summary>
        /// Three-byte request: the code, then the two bytes of the ushort as laid down by
        /// WriteUShort.
        /// </summary>
        private bool SetData(byte id, ushort value)
        {
            lock (lockBuffer)
            {
                try
                {
                    MemoryStream ms = new MemoryStream(sendBuffer);
                    bool result = false;
                    ms.WriteByte(id);
                    ms.WriteUShort(value);
                    if (Transaction(3) > 0)
                    {
                        result = new MemoryStream(_recvBuffer).ReadBool();
                    }
                    return result;
                }
                catch (PipeException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new PipeException(ex);
                }
            }
        }
        /// <summary>
        /// With no reply, GetData returns null and ReadBool is called on it. Anything thrown there
        /// other than a PipeException is rethrown wrapped, while PipeExceptions from the exchange
        /// pass through as they are.
        /// </summary>
        private bool GetBool(byte id)
        {
            try
            {
                return GetData(id).ReadBool();
            }
            catch (PipeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PipeException(ex);
            }
        }

        private byte GetByte(byte id)
        {
            try
            {
                return GetData(id).ReadUByte();
            }
            catch (PipeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PipeException(ex);
            }
        }

        /// <summary>
        /// Unlike GetBool and GetByte, this and GetInt label wrapped failures with the command
        /// name.
        /// </summary>
        private long GetLong(byte id)
        {
            try
            {
                return GetData(id).ReadLong();
            }
            catch (PipeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PipeException(ex, id);
            }
        }
        private int GetInt(byte id)
        {
            try
            {
                return GetData(id).ReadInt();
            }
            catch (PipeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PipeException(ex, id);
            }
        }

        /// <summary>
        /// Returns a stream positioned at 0 over the whole 1 MiB receive buffer, not limited to the
        /// reply length, or null when nothing was read. The stream outlives lockBuffer, so its
        /// contents hold only until the next transaction.
        /// </summary>
        private Stream GetData(byte id)
        {
            lock (lockBuffer)
            {
                try
                {
                    sendBuffer[0] = id;
                    if (Transaction(1) > 0)
                    {
                        return new MemoryStream(this._recvBuffer);
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    throw new PipeException(ex, id);
                }
            }
        }


        public string GetID()
        {
            return GetString(ID);
        }

        public bool ShowPanel()
        {
            return GetBool(Show);
        }

        /// <summary>
        /// Вызывает начало сеанса записи
        /// </summary>
        /// <returns></returns>
        public bool ForceStartSession()
        {
            return GetBool(ForceStart);
        }
        /// <summary>
        /// Вызывает окончание сеанса записи
        /// </summary>
        /// <returns></returns>
        public bool ForceStopSession()
        {
            return GetBool(ForceStop);
        }

        /// <summary>
        /// Hands the caller the raw reply stream, including null when there is no reply.
        /// </summary>
        public Stream GetPassportInfoStream()
        {
            return GetData(GetPassportInfo);
        }

        public bool GetIsAnalys()
        {
            return GetBool(IsAnalys);
        }

        public bool GetIsPlannerActive()
        {
            return GetBool(IsPlannerActive);
        }
        
        public bool GetUpdateMethod()
        {
            return GetBool(UpdateMethod);
        }

        public bool GetResetGrad()
        {
            return GetBool(ResetGrad);
        }

        public string GetPlannerFileName()
        {
            return GetString(PlannerFileName);
        }

        public uint GetIterationsGroupLength()
        {
            // The int is cast to uint, so a reply of -1 becomes 4294967295 in an unchecked
            // context.
            return (uint)GetInt(IterationsGroupLength);
        }

        public bool GetNewIteration()
        {
            return GetBool(NewIteration);
        }

        public bool GetContinueCalibration()
        {
            return GetBool(ContinueCalibration);
        }
        public string GetMsdFileName()
        {
            return GetString(MSDFileName);
        }
        public byte GetChromatogramPurpose()
        {
            return GetByte(ChromatogramPurpose);
        }
        public bool GetHaveMSD()
        {
            return GetBool(HaveMsd);
        }
        public List<PanelPipeChannelInfo> GetChannels()
        {
            // The reply must follow the PanelPipeChannelsSaver.SaveToStream layout, read from the
            // start of the shared buffer.
            return PanelPipeChannelsSaver.LoadFromStream(GetData(Channels));
        }
        /// <summary>
        /// The request is the code plus the 16 Guid.ToByteArray bytes, 17 in all. The first int of
        /// the reply is returned. An empty reply throws a PipeException rather than giving a
        /// default count.
        /// </summary>
        public int GetCount(Guid guid)
        {
            lock (lockBuffer)
            {
                sendBuffer[0] = Count;
                int pos = 1;
                var bytes = guid.ToByteArray();
                for (int i = 0; i < bytes.Length; i++)
                {
                    byte b = bytes[i];
                    sendBuffer[pos++] = b;
                }

                if (Transaction(17) > 0)
                {
                    int val = new MemoryStream(_recvBuffer).ReadInt();
                    return val;
                }
                throw new PipeException(new Exception("Не могу получить информацию по записанным данным в каналах"), Count);
            }
        }
        /// <summary>
        /// Same shape as GetCount without a payload: a one-byte request, an int reply, and a
        /// PipeException when the reply is empty.
        /// </summary>
        public int GetProcessId()
        {
            lock (lockBuffer)
            {
                sendBuffer[0] = ProcessId;
                if (Transaction(1) > 0)
                {
                    int val = new MemoryStream(_recvBuffer).ReadInt();
                    return val;
                }
                throw new PipeException(new Exception("Не могу получить идентификатор процесса"), ProcessId);
            }
        }
        public double GetAnalyseDuration()
        {
            // The reply double is divided by 60, so a raw 90 comes back as 1.5. This method does
            // not check for a null reply before reading.
            return GetData(AnalyseDuration).ReadDouble() / 60.0;
        }

        public double GetAnalyseTime()
        {
            return GetData(AnalyseTime).ReadDouble() / 60.0;
        }

        public string GetDeviceNumber()
        {
            return GetString(DeviceNumber);
        }

        /// <summary>
        /// Reply layout: a stage byte at offset 0, then a double divided by 60 in the same way as
        /// GetAnalyseDuration.
        /// </summary>
        public PanelStage GetStage()
        {
            Stream stream = GetData(Stage);
            return new PanelStage
            {
                Stage = (GCStage)stream.ReadByte(),
                Time = stream.ReadDouble() / 60.0
            };
        }

        /// <summary>
        /// Sends two bytes and ignores the reply. A failed exchange still throws, labelled with the
        /// bare code 38 because Commands has no entry for it.
        /// </summary>
        public void SetCalcExecuted(byte param)
        {
            byte command = CalcExecuted;
            lock (lockBuffer)
            {
                try
                {
                    sendBuffer[0] = command;
                    sendBuffer[1] = param;
                    Transaction(2);
                }
                catch (Exception ex)
                {
                    throw new PipeException(ex, command);
                }
            }
        }

        public ShedulerState GetShedulerState()
        {
            // Inside the cast, ShedulerState resolves to the enum type; as the GetData argument it
            // is the byte code 37. The first reply byte becomes the state.
            return (ShedulerState)GetData(ShedulerState).ReadByte();
        }

        public EmergencyInfo GetEmergencyInfo()
        {
            // The reply holds six consecutive ints, read in the order the fields are declared.
            Stream stream = GetData(Info);
            EmergencyInfo result = new EmergencyInfo();
            result.flag1 = stream.ReadInt();
            result.flag2 = stream.ReadInt();
            result.flag3 = stream.ReadInt();
            result.deviceError = stream.ReadInt();
            result.reserved1 = stream.ReadInt();
            result.reserved2 = stream.ReadInt();
            return result;
        }

        public bool StartAnalyse(byte channelStart)
        {
            return SetData(Start, channelStart);
        }

        public bool StopAnalyse(byte channelStart)
        {
            return SetData(Stop, channelStart);
        }

        public bool StartSheduler(ushort planId)
        {
            return SetData(StartShedulerId, planId);
        }

        public bool StopSheduler()
        {
            return GetBool(StopShedulerId);
        }

        public bool PauseSheduler()
        {
            return GetBool(PauseShedulerId);
        }
        public bool ProcessCommand(ushort command)
        {
            return SetData(ProcessCommandId, command);
        }
        public byte GetActiveChannel()
        {
            return GetByte(GetActiveChannelNumber);
        }
        /// <summary>
        /// Two separate transactions: the active channel is read first and then sent with Start, so
        /// the channel can change between them.
        /// </summary>
        public bool StartAnalyse()
        {
            return StartAnalyse(GetActiveChannel());
        }
        public bool StopAnalyse()
        {
            return StopAnalyse(GetActiveChannel());
        }

        public string GetStateText()
        {
            return GetString(StateText);
        }

        public string GetStateXML()
        {
            return GetString(StateXMLr);
        }

        public bool SetStateXML(string XMLState, uint flags)
        {
            // The payload is the XML, a NUL character, then the flags in decimal. XML "<s/>" with
            // flags 5 is sent as "<s/>", NUL, "5", encoded as UTF-16.
            return SetString(StateXMLw, XMLState + "\0" + flags.ToString());
        }

        public bool SetModeFileName(string fileName, uint flags)
        {
            // Same NUL-separated layout as SetStateXML, with the file name in front of the flags.
            return SetString(ModeFileName, fileName + "\0" + flags.ToString());
        }

        /// <summary>
        /// Turns an empty reply into a null result. Otherwise it reads two doubles, pressure first,
        /// and any read failure becomes a PipeException.
        /// </summary>
        public PanelEnviroment GetEnviroment()
        {
            Stream stream = GetData(Enviroment);
            try
            {
                if (stream == null)
                    return null;
                return new PanelEnviroment()
                {
                    Pressure = stream.ReadDouble(),
                    Temperature = stream.ReadDouble(),
                };
            }
            catch (Exception ex)
            {
                throw new PipeException(ex, "public PanelEnviroment GetEnviroment");
            }
        }
    }
}
