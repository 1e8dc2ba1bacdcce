/*
 * Helpers for checking method rules and for sending a serialized method to a device over a
 * peripheral channel. GetStateParameterInfo runs a rule and turns its result into a per-stage
 * parameter report. SplitPeripheryMethod appends a CRC to the bytes and cuts them into numbered
 * packets. TransferMethod sends those packets in up to three rounds, waiting after each round for
 * a reply that the caller's check accepts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.PeripheryPlugin.Common
{
    public static class PeriperyUtils
    {
        /// <summary>
        /// Возвращает информацию о свойстве
        /// </summary>
        /// <param name="all">Возвращать все свойства, в том числе и неактивной ступени</param>
        public static StateParameterInfo GetStateParameterInfo(this Rule rule, bool all)
        {
            if (rule == null) return null;

            // Check runs before any filtering, so the rule is evaluated even when no info is
            // returned.
            var state = rule.Check();

            var propertyRule = rule as PropertyRule;

            if (propertyRule == null) return null;

            var stateObj = propertyRule.Obj as Stage;
            if (stateObj == null) return null;

            // With all false, rules on inactive stages produce no report.
            if (!all && !stateObj.IsActive) return null;

            return new StateParameterInfo { StageId = stateObj.Id, ParamName = propertyRule.Info.Name, State = state, ToolTip = propertyRule.ToolTip };
        }

        public static bool IsEmpty(this Array ar)
        {
            return ar == null || ar.Length == 0;
        }
        public static IEnumerable<byte[]> SplitPeripheryMethod(byte[] source, int bytesPerPacket = 64)
        {
            var result = new List<byte[]>();
            if (source == null) return result;

            try
            {
                // The CRC bytes come from BitConverter, so they are in the platform's byte order.
                source = source.Concat(BitConverter.GetBytes(Crc.CalcCrc(source))).ToArray();
                var buf = new byte[bytesPerPacket];
                using (var stream = new MemoryStream(source))
                {
                    //Дробим метод
                    while (stream.Position < stream.Length)
                    {
                        // Each packet starts with two header bytes, type 0 and a sequence number,
                        // followed by up to bytesPerPacket - 2 payload bytes.
                        buf[0] = 0; //Тип 0 - метод
                        // The number is cast to a byte, so it wraps to 0 after packet 255.
                        buf[1] = (byte)result.Count; // Номер пакета

                        var read = stream.Read(buf, 2, bytesPerPacket - 2);
                        // The buffer is reused, and Take/ToArray copies it, so each packet is
                        // independent. With 64-byte packets, 130 bytes of data plus CRC give
                        // packets of 64, 64 and 8 bytes.
                        result.Add(buf.Take(read + 2).ToArray());
                    }

                    if (result.Count > 0)
                    {
                        var last = result[result.Count - 1];
                        // When the last packet is full, a header-only packet with the next number
                        // is added, so the sequence always ends with a packet shorter than
                        // bytesPerPacket. For example, 124 bytes give two 64-byte packets and then
                        // a 2-byte packet numbered 2.
                        if (last.Length == bytesPerPacket)
                        {
                            buf[1] = (byte)result.Count;
                            result.Add(buf.Take(2).ToArray());
                        }
                    }
                }
            }
            catch
            {
            }
            // Any exception while splitting is swallowed, so the list may be partial or empty.
            return result;
        }

        public static bool TransferMethod(IPeripheralChannel channel, byte[] ar, Func<byte[], bool> checkTransfer, Func<bool> cancel, int afterSleep = 0)
        {
            if (channel == null)
            {
                StaticLog.LogError("Отсутсвует канал связи");
                return false;
            }

            StaticLog.LogInfo("Передача метода...");

            // Manual reset keeps the event set once a reply is accepted, so later checks in any
            // round still see it.
            var methodTransfered = new EventWaitHandle(false, EventResetMode.ManualReset);
            var checkEvent = new Action<byte[]>(a =>
            {
                StaticLog.LogInfo("Ответ = {0}", a.ToHex());
                // Every received chunk is logged and tested; one accepted chunk is enough to
                // complete the transfer.
                if (checkTransfer(a))
                {
                    methodTransfered.Set();
                }
            });

            try
            {
                // The handler is attached before any packet is sent and detached in finally,
                // whatever the outcome.
                channel.DataReceived += checkEvent;
                StaticLog.LogInfo("Оригинальная методика = {0}", ar.ToHex());
                
                var list = SplitPeripheryMethod(ar).ToArray();
                foreach (var method in list)
                {
                    StaticLog.LogInfo("Методика = {0}", method.ToHex());
                }

                // Up to three rounds, each resending every packet.
                for (var i = 0; i < 3; i++)
                {
                    StaticLog.LogInfo("Передача метода попытка {0}", i + 1);

                    foreach (var buf in list)
                    {
                        channel.SendData(buf);
                    }

                    StaticLog.LogInfo("Ожидание подтверждения...");
                    // The wait is ten units per byte of the unsplit method, at least 5000; for
                    // example, 300 bytes give 5000 and 1000 bytes give 10000. It ends early on
                    // cancellation or confirmation.
                    Utils.WaitTime(Math.Max(ar.Length * 10, 5000), () => cancel() || methodTransfered.WaitOne(0));

                    // Cancellation is tested before confirmation, so it wins even if a reply was
                    // accepted in the same wait.
                    if (cancel())
                    {
                        StaticLog.LogInfo("Передача отменена");
                        return false;
                    }

                    if (methodTransfered.WaitOne(0))
                    {
                        // Pauses for afterSleep milliseconds before reporting success.
                        Thread.Sleep(afterSleep);
                        StaticLog.LogInfo("Метод передан");
                        return true;

                    }
                }
                StaticLog.LogError("Нет подтверждения передачи метода");
            }
            catch (Exception)
            {
                // Any exception during sending is logged and the method returns false.
                StaticLog.LogError("Ошибка передачи метода");
            }
            finally
            {
                channel.DataReceived -= checkEvent;
            }

            return false;
        }
    }
}
