/*
 * Runs a session with the autosampler over a shared peripheral channel, using PalPspCommands to
 * build each outgoing frame and to parse each reply into XML. ConnectSend opens the resource, and
 * an error-free reply starts module discovery. Discovery sends seven queued module queries in turn
 * and then starts the keep-alive timer. StartPalCheckCommandsChain walks the device through
 * readiness, script, method, validation and parameter setting, and reports the outcome through the
 * injected success and error callbacks. RunBatch starts a run and polls status until the
 * home-position status appears. The steps share the channel's DataReceived event, the discovery
 * queue, the timer and the last logged status.
 */
using Welnovel.Converter.Logger;
using Welnovel.Panel.Peripheral.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Timers;
using System.Xml;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Drives the request/reply exchange with the autosampler, where each send subscribes one
    /// handler that unsubscribes itself on the first reply.
    /// </summary>
    class PalCommunication
    {
        /// <summary>
        /// Every reply handler attaches to this channel's DataReceived event. Any handler
        /// subscribed when data arrives receives that data, so each chain sends its next request
        /// only after the previous reply has been handled.
        /// </summary>
        IPeripheralCommunication Communication { get; set; }

        /// <summary>
        /// Sent inside the open-resource frame on connect and the kill-all-clients frame on
        /// disconnect.
        /// </summary>
        public IPEndPoint Address { get; set; }

        /// <summary>
        /// Last status text logged while polling. It starts null, so the first non-null status of a
        /// run is always logged.
        /// </summary>
        string CurStatus { get; set; }

        /// <summary>
        /// Called again at every step instead of being cached, so each frame is built from whatever
        /// method the caller supplies at that moment.
        /// </summary>
        private Func<IPalMethod> GetPalMethod;

        private Action<IEnumerable<PalModule>> AddPalModules;

        /// <summary>
        /// Passed to the method's parameter list builder to turn module names into references.
        /// </summary>
        private Converter<string, string> GetModuleReferenceByName;

        /// <summary>
        /// Receives device errors, validation messages, run status text and step outcomes,
        /// separately from the EventsLogger calls.
        /// </summary>
        private Action<string> PrintEventLogMessage;

        /// <summary>
        /// Invoked only after the device confirms the method parameters were set, which is the last
        /// step of the check chain.
        /// </summary>
        private Action OnValidationSuccess;

        /// <summary>
        /// Invoked on any device error reply, including those seen during status polling and abort,
        /// and on each failed check-chain or batch-start step.
        /// </summary>
        private Action OnValidationError;

        /// <summary>
        /// Consulted once a run reaches the home-position status, to decide whether status polling
        /// continues.
        /// </summary>
        private Func<bool> IsOverlappingRunning;

        /// <summary>
        /// Filled by QueryModulesSend and drained one action per module-query reply.
        /// </summary>
        private Queue<Action> QueryModulesQueue = new Queue<Action>();

        /// <summary>
        /// A System.Timers.Timer, so Elapsed runs on a thread-pool thread and repeats every
        /// interval because AutoReset defaults to true.
        /// </summary>
        private Timer PalTimer;

        private PalPspCommands PalPspCommands = new PalPspCommands();

        /// <summary>
        /// Only stores the channel, address and callbacks. Nothing is sent until ConnectSend is
        /// called.
        /// </summary>
        public PalCommunication(IPeripheralCommunication communication, IPEndPoint address, 
            Func<IPalMethod> getPalMethod, 
            Action<IEnumerable<PalModule>> addPalModules, 
            Converter<string, string> getModuleReferenceByName,
            Action<string> logAction,
            Action onValidationSuccess,
            Action onValidationError,
            Func<bool> isOverlappingRunning)
        {
            Communication = communication;
            Address = address;
            GetPalMethod = getPalMethod;
            AddPalModules = addPalModules;
            GetModuleReferenceByName = getModuleReferenceByName;
            PrintEventLogMessage = logAction;
            OnValidationSuccess = onValidationSuccess;
            OnValidationError = onValidationError;
            IsOverlappingRunning = isOverlappingRunning;
        }

        /// <summary>
        /// The 150000 ms keep-alive starts only after module discovery ends, so
        /// StartPalCheckCommandsChain and AbortRunSend throw a NullReferenceException if called
        /// before that.
        /// </summary>
        private void InitPalTimer()
        {
            // 150000 ms is 150 seconds between keep-alive frames.
            PalTimer = new Timer(150000);
            PalTimer.Elapsed += OnTimerElapsed;
            // Setting Enabled starts the timer. Stop and Start in the check and run steps pause
            // and resume it.
            PalTimer.Enabled = true;
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Sent from the timer thread with no reply handler attached, and it is not part of any
            // request chain.
            var sendBytes = PalPspCommands.CreatePspKeepAliveFrame();
            Communication.Channel.SendData(sendBytes);
        }

        /// <summary>
        /// The queries run one at a time; each reply handler starts the next one, and the timer
        /// starts after the last.
        /// </summary>
        public void QueryModulesSend()
        {
            // Each action subscribes the shared reply handler before sending, so the reply cannot
            // arrive before a handler is attached. The rack query is the only one that passes true
            // for both flags.
            QueryModulesQueue.Enqueue(() =>
            {
                Communication.Channel.DataReceived += OnQueryModulesReceived;
                var sendBytes = PalPspCommands.CreatePspQueryModulesFrame("IRack", true, true);
                EventsLogger.Info(this, "Racks search started");
                Communication.Channel.SendData(sendBytes);
            });

            QueryModulesQueue.Enqueue(() =>
            {
                Communication.Channel.DataReceived += OnQueryModulesReceived;
                var sendBytes = PalPspCommands.CreatePspQueryModulesFrame("SPMEArrowCondDescription", false, false);
                EventsLogger.Info(this, "SPME arrow cond module search started");
                Communication.Channel.SendData(sendBytes);
            });

            QueryModulesQueue.Enqueue(() =>
            {
                Communication.Channel.DataReceived += OnQueryModulesReceived;
                var sendBytes = PalPspCommands.CreatePspQueryModulesFrame("ITool", false, false);
                EventsLogger.Info(this, "Tools search started");
                Communication.Channel.SendData(sendBytes);
            });

            QueryModulesQueue.Enqueue(() =>
            {
                Communication.Channel.DataReceived += OnQueryModulesReceived;
                var sendBytes = PalPspCommands.CreatePspQueryModulesFrame("IInjector", false, false);
                EventsLogger.Info(this, "Injectors search started");
                Communication.Channel.SendData(sendBytes);
            });

            QueryModulesQueue.Enqueue(() =>
            {
                Communication.Channel.DataReceived += OnQueryModulesReceived;
                var sendBytes = PalPspCommands.CreatePspQueryModulesFrame("IWashStation", false, false);
                EventsLogger.Info(this, "Wash stations search started");
                Communication.Channel.SendData(sendBytes);
            });

            QueryModulesQueue.Enqueue(() =>
            {
                Communication.Channel.DataReceived += OnQueryModulesReceived;
                var sendBytes = PalPspCommands.CreatePspQueryModulesFrame("IAgitator", false, false);
                EventsLogger.Info(this, "Agitators search started");
                Communication.Channel.SendData(sendBytes);
            });

            QueryModulesQueue.Enqueue(() =>
            {
                Communication.Channel.DataReceived += OnQueryModulesReceived;
                var sendBytes = PalPspCommands.CreatePspQueryModulesFrame("GCDescription", false, false);
                EventsLogger.Info(this, "GC search started");
                Communication.Channel.SendData(sendBytes);
            });

            // Only the first query is sent here; the remaining ones are run from
            // OnQueryModulesReceived.
            QueryModulesQueue.Dequeue().Invoke();
        }

        private void OnQueryModulesReceived(byte[] data)
        {
            try
            {
                // Unsubscribing first means the next queued action's subscription is the only live
                // handler.
                Communication.Channel.DataReceived -= OnQueryModulesReceived;
                // The raw reply text is logged before parsing, so a reply that fails to parse
                // still leaves a trace.
                var validated = PalPspCommands.ReceiveStringData(data);
                EventsLogger.Info(this, validated);

                XmlDocument receivedDoc = PalPspCommands.ReceiveData(data);
                // Modules found in this reply are handed to the owner right away, so the module
                // list grows query by query.
                List<PalModule> modules = PalPspCommands.GetModules(receivedDoc);
                // Empty replies are skipped so no empty list is passed on.
                if (modules.Any())
                    AddPalModules(modules);

                // When the queue is empty, the GC query was the last one and discovery ends by
                // starting the keep-alive.
                if (QueryModulesQueue.Count != 0)
                    QueryModulesQueue.Dequeue().Invoke();
                else
                    InitPalTimer();
            }
            catch (Exception ex)
            {
                // A reply that fails to parse, or an exception from AddPalModules, still advances
                // the queue, so one bad reply does not stop the remaining queries or the timer
                // start.
                EventsLogger.Error(this, ex, ex.Message);
                if (QueryModulesQueue.Count != 0)
                    QueryModulesQueue.Dequeue().Invoke();
                else
                    InitPalTimer();
            }
        }

        /// <summary>
        /// The keep-alive is paused during checks; it restarts on any device error or at the end of
        /// a run.
        /// </summary>
        public void StartPalCheckCommandsChain()
        {
            // The chain order is: system ready, has script (plus add script if missing), has
            // method (plus create method if missing), validate, set parameters. Each step is sent
            // from the previous step's reply handler.
            PalTimer.Stop();
            IsSystemReadySend();
        }

        /// <summary>
        /// Returns true on a device error after logging it, reporting failure and restarting the
        /// keep-alive, so the caller stops the chain.
        /// </summary>
        private bool CheckPspError(XmlDocument xmlDocument)
        {
            // A non-empty string from the parser means the device reported an error.
            var error = PalPspCommands.CheckPspError(xmlDocument);
            if(!string.IsNullOrEmpty(error))
            {
                PrintEventLogMessage(error);
                // The full reply XML goes to the internal log, while only the error text goes to
                // the event log.
                EventsLogger.Info(this, xmlDocument.OuterXml);
                OnValidationError();
                PalTimer.Start();
                return true;
            }

            return false;
        }

        private void HasScriptSend()
        {
            Communication.Channel.DataReceived += OnHasScriptReceived;
            // Only the script name is sent. The script body is uploaded only when the device
            // reports the script missing.
            var methodScriptName = GetPalMethod().ScriptName;
            var sendBytes = PalPspCommands.CreatePspHasScriptFrame(methodScriptName);
            Communication.Channel.SendData(sendBytes);
        }

        private void OnHasScriptReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnHasScriptReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            // A missing script is uploaded first; an existing one skips straight to the method
            // check.
            if (!PalPspCommands.HasScript(xmlData))
                AddScriptSend();
            else
                HasMethodSend();
        }

        public void AddScriptSend()
        {
            Communication.Channel.DataReceived += OnAddScriptReceived;
            var method = GetPalMethod();
            // The upload carries the script name together with the bytes produced by the method,
            // so the device stores it under the name that HasMethod and CreateMethodFromScript
            // refer to later.
            var sendBytes = PalPspCommands.CreateAddScriptFrame(method.ScriptName, method.GetScriptBytes());
            Communication.Channel.SendData(sendBytes);
        }

        private void OnAddScriptReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnAddScriptReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            var method = GetPalMethod();
            // The reply must confirm the script by the same name. Otherwise the chain stops with a
            // logged error and the keep-alive resumes.
            if (PalPspCommands.CheckAddScriptPerformed(xmlData, method.ScriptName))
                HasMethodSend();
            else
            {
                PrintEventLogMessage("Adding script error");
                OnValidationError();
                PalTimer.Start();
            }
        }

        private void HasMethodSend()
        {
            Communication.Channel.DataReceived += OnHasMethodReceived;
            var method = GetPalMethod();
            var sendBytes = PalPspCommands.CreatePspHasMethodFrame(method.MethodName);
            Communication.Channel.SendData(sendBytes);
        }

        private void OnHasMethodReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnHasMethodReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            // This follows the script step's pattern: a missing method is created from the script,
            // and an existing one goes straight to validation.
            if (!PalPspCommands.HasMethod(xmlData))
                CreateMethodFromScriptSend();
            else
                ValidateMethod();
        }

        private void CreateMethodFromScriptSend()
        {
            Communication.Channel.DataReceived += OnCreateMethodFromScriptReceived;

            var method = GetPalMethod();
            // The device builds the method from the named script, so the script step must have
            // succeeded first.
            var sendBytes = PalPspCommands.CreatePspCreateMethodFromScriptFrame(method.ScriptName, method.MethodName);
            Communication.Channel.SendData(sendBytes);
        }

        private void OnCreateMethodFromScriptReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnCreateMethodFromScriptReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            if (PalPspCommands.CheckCreateMethodFromScriptPerformed(xmlData))
                ValidateMethod();
            else
            {
                PrintEventLogMessage("Create method error");
                OnValidationError();
                PalTimer.Start();
            }
        }

        private void ValidateMethod()
        {
            // Parameters are built again right before setting, so both steps use the same method
            // values.
            var parameters = GetPalMethod().GetParametersList(GetModuleReferenceByName).ToList();
            // Validation sends the parameters without storing them. Setting them is a separate
            // request made only after validation passes.
            ValidateMethodSend(parameters);
        }

        private void ValidateMethodSend(List<PalMethodParameter> parameters)
        {
            Communication.Channel.DataReceived += OnValidateMethodReceived;
            var method = GetPalMethod();
            var sendBytes = PalPspCommands.CreatePspValidateMethodFrame(method.MethodName, parameters);
            Communication.Channel.SendData(sendBytes);
        }

        private void OnValidateMethodReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnValidateMethodReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            // An empty list of validation messages means the parameters were accepted.
            var validationMessages = PalPspCommands.GetPalValidationMessages(xmlData);
            if(!validationMessages.Any())
            {
                PrintEventLogMessage("Method parameters validating was successful");
                var parameters = GetPalMethod().GetParametersList(GetModuleReferenceByName).ToList();
                SetMethodParametersSend(parameters);
            }
            else
            {
                // Two messages "A" and "B" produce "\nA\n\nB\n", which the event log receives in a
                // single call.
                var allMessages = "";
                foreach (var message in validationMessages)
                {
                    // Each message is framed with line breaks so several messages read apart in
                    // the log.
                    allMessages = allMessages + "\n" + message.Message + "\n";
                }
                PrintEventLogMessage(allMessages);
                OnValidationError();
                PalTimer.Start();
            }
        }

        private void SetMethodParametersSend(List<PalMethodParameter> parameters)
        {
            Communication.Channel.DataReceived += OnSetMethodParametersReceived;
            var method = GetPalMethod();
            var sendBytes = PalPspCommands.CreatePspSetMethodParametersFrame(method.MethodName, parameters);
            Communication.Channel.SendData(sendBytes);
        }

        private void OnSetMethodParametersReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnSetMethodParametersReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            // The chain ends here in either case. The success path leaves the keep-alive stopped
            // until a run ends, an abort is sent or a later error restarts it.
            if (PalPspCommands.CheckSetMethodParametersPerformed(xmlData))
            {
                PrintEventLogMessage("Method parameters setting was successful");
                OnValidationSuccess();
            }
            else
            {
                PrintEventLogMessage("Set method parameters error");
                OnValidationError();
                PalTimer.Start();
            }
        }

        private void IsSystemReadySend()
        {
            Communication.Channel.DataReceived += OnIsSystemReadyReceived;
            var sendBytes = PalPspCommands.CreatePspIsSystemReadyFrame();
            // The readiness query carries no arguments, so repeated attempts send identical
            // frames.
            Communication.Channel.SendData(sendBytes);
        }

        private void OnIsSystemReadyReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnIsSystemReadyReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            // Asks again at once while not ready, with no delay and no limit on attempts.
            if (PalPspCommands.IsSystemReady(xmlData))
                HasScriptSend();
            else
                IsSystemReadySend();
        }

        /// <summary>
        /// A single job is wrapped in a list so both overloads send the same batch frame.
        /// </summary>
        public void RunBatch(IPalJob job)
        {
            List<IPalJob> jobs = new List<IPalJob>
            {
                job
            };

            StartBatchRunSend(jobs);
        }

        public void RunBatch(IEnumerable<IPalJob> jobs)
        {
            StartBatchRunSend(jobs);
        }

        private void StartBatchRunSend(IEnumerable<IPalJob> jobs)
        {
            Communication.Channel.DataReceived += OnStartBatchRunReceived;
            // The job sequence goes to the frame builder as given. A single job arrives here as a
            // one-element list.
            var sendBytes = PalPspCommands.CreatePspStartBatchRunFrame(jobs);
            Communication.Channel.SendData(sendBytes);
        }

        private void OnStartBatchRunReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnStartBatchRunReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            // The returned text is the device's confirmation, and it is written to the event log
            // before polling starts.
            var cmdRes = PalPspCommands.CheckStartBatchRunPerformed(xmlData);
            // An empty result counts as failure; otherwise status polling starts.
            if(!string.IsNullOrEmpty(cmdRes))
            {
                PrintEventLogMessage(cmdRes);

                var ids = PalPspCommands.GetBatchJobIds(xmlData);
                // Starts back-to-back status polling, which ends at the home-position status or
                // when AbortRunSend detaches the poll handler.
                GetStatusMessageSend();
            }
            else
            {
                PrintEventLogMessage("Start run batch error");
                OnValidationError();
                PalTimer.Start();
            }
        }

        /// <summary>
        /// Requests information for one job id. The reply is handled by OnGetJobInfoReceived, which
        /// stops on a device error like the other handlers.
        /// </summary>
        private void GetJobInfoSend(string jobId)
        {
            Communication.Channel.DataReceived += OnGetJobInfoReceived;
            var sendBytes = PalPspCommands.CreatePspGetJobInfoFrame(jobId);
            Communication.Channel.SendData(sendBytes);
        }

        private void OnGetJobInfoReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnGetJobInfoReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            PalPspCommands.GetJobInfoText(xmlData);
        }

        private void GetStatusMessageSend()
        {
            Communication.Channel.DataReceived += OnGetStatusMessageReceived;
            // Each poll attaches its own handler before sending, so there is at most one poll
            // handler per outstanding request.
            var sendBytes = PalPspCommands.CreatePspGetStatusMessageFrame();
            Communication.Channel.SendData(sendBytes);
        }

        /// <summary>
        /// Polls back to back, logging only when the status text changes.
        /// </summary>
        private void OnGetStatusMessageReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnGetStatusMessageReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            var status = PalPspCommands.GetStatus(xmlData);
            // The static Equals handles a null status. For example, "Running" followed by
            // "Running" is logged once, and polling simply repeats.
            if(!Equals(status, CurStatus))
            {
                PrintEventLogMessage(status);

                CurStatus = status;
                CheckError(xmlData);
                // This status ends a run; polling continues only while an overlapping run is
                // active, else the keep-alive resumes.
                if (string.Equals(status, "Moving to Home position."))
                {
                    // If an overlapping run is active, polling keeps going so its status is
                    // followed too. Otherwise the keep-alive paused by the check chain restarts.
                    if (IsOverlappingRunning())
                        GetStatusMessageSend();
                    else
                        PalTimer.Start();
                    return;
                }
            }

            // An unchanged status, or any changed status other than the home-position one, polls
            // again at once with no delay.
            GetStatusMessageSend();
        }

        /// <summary>
        /// Unlike CheckPspError, this only logs the error and records it as the status. It does not
        /// report failure, restart the timer or stop polling.
        /// </summary>
        private void CheckError(XmlDocument xmlDocument)
        {
            var error = PalPspCommands.CheckPspError(xmlDocument);
            if (!string.IsNullOrEmpty(error))
            {
                PrintEventLogMessage(error);
                // The error becomes the current status, so the same error is not logged again
                // while it repeats.
                CurStatus = error;
            }
        }

        /// <summary>
        /// Drops the status poll handler first so its reply is not taken for the abort reply.
        /// </summary>
        public void AbortRunSend()
        {
            // The keep-alive is resumed before the abort is sent. Calling Start on a timer that is
            // already running has no further effect.
            PalTimer.Start();
            Communication.Channel.DataReceived -= OnGetStatusMessageReceived;
            Communication.Channel.DataReceived += OnAbortRunReceived;
            var sendBytes = PalPspCommands.CreatePspAbortRunFrame();
            Communication.Channel.SendData(sendBytes);
        }

        private void OnAbortRunReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnAbortRunReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            if (CheckPspError(xmlData))
                return;

            // Reported once the device's abort reply carries no error.
            PrintEventLogMessage("Batch was finished");
        }

        /// <summary>
        /// Send failures are ignored so disconnecting never throws.
        /// </summary>
        public void DisconnectSend()
        {
            try
            {
                Communication.Channel.DataReceived += OnDisconnectReceived;
                // The frame carries this side's address, and any send failure is swallowed by the
                // surrounding catch.
                var sendBytes = PalPspCommands.CreatePspKillAllClientsFrame(Address);
                Communication.Channel.SendData(sendBytes);
            }
            catch (Exception)
            {

            }
        }

        private void OnDisconnectReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnDisconnectReceived;
            // The reply is parsed but not checked for a device error, so no callback fires on
            // disconnect.
            var validated = PalPspCommands.ReceiveData(data);
        }

        public void ConnectSend()
        {
            Communication.Channel.DataReceived += OnConnectReceived;
            // The connect frame is built from the address alone. Its reply decides whether
            // discovery starts.
            var sendBytes = PalPspCommands.GetOpenResourceBytes(Address);
            Communication.Channel.SendData(sendBytes);
        }

        /// <summary>
        /// On an error-free connect reply module discovery starts; an error reply is dropped
        /// without a log entry.
        /// </summary>
        private void OnConnectReceived(byte[] data)
        {
            Communication.Channel.DataReceived -= OnConnectReceived;
            var xmlData = PalPspCommands.ReceiveData(data);
            // A non-empty string means the connect was rejected. In that case no discovery runs,
            // so the keep-alive timer is never created.
            var validated = PalPspCommands.CheckPspError(xmlData);
            if (string.IsNullOrEmpty(validated))
                QueryModulesSend();
        }
    }
}
