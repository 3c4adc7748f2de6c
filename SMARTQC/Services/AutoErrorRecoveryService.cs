/*
 * Builds binary sample-arrival messages and sends them over the socket that VirtualRALMETECService
 * stores in AppData when a virtual instrument connects. Test-done messages for circling samples
 * are handed to RALMETECProtocolMessageService together with the same rack and position data. The
 * service is a lazily created singleton, and sending only works after the virtual instrument has
 * connected.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using MelneRo;
using NLog;

namespace SMARTQC.Services
{
    /// <summary>
    /// 绕圈样本恢复：向虚拟仪器发送样本到达和完成消息
    /// </summary>
    public class AutoErrorRecoveryService
    {
        /// <summary>样本到达消息ID</summary>
        public const int SampleArrivalMessageID = 7711;
        private static AutoErrorRecoveryService _instance = null;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly object _lock = new object();

        private AutoErrorRecoveryService() { }

        public static AutoErrorRecoveryService Instance
        {
            get
            {
                // Double-checked locking: the outer check avoids taking the lock once the instance
                // exists, and the inner check stops two threads that both saw null from creating
                // two instances.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AutoErrorRecoveryService();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 发送样本到达消息
        /// </summary>
        public void SampleArriveMessage(string sampleId, string rackId, int analyzerNumber, int instrumentType)
        {
            try
            {
                // Each call sends exactly one sample body, and its result status is always 0.
                var bodys = new List<SampleArrivalBody> { new SampleArrivalBody { SampleID = sampleId, ResultStatus = 0 } };
                // Length is 28 bytes of header and rack fields plus 54 bytes per body, so one
                // sample gives 28 + 54 = 82. TransactionID is fixed at 1122. Position is not set
                // here.
                var buffer = SampleArrivalToBytes(new SampleArrival
                {
                    MsgHeader = new MessageHeader { MessageLength = 28 + 54 * bodys.Count, MessageID = SampleArrivalMessageID, TransactionID = 1122 },
                    InstrumentType = instrumentType,
                    AnalyzerNumber = analyzerNumber,
                    RackID = rackId,
                    ArrivalBodys = bodys
                });
                var socket = AppData.Instance.VirRALMETECSocket;
                // When no virtual instrument is connected, the message is logged and dropped, not
                // queued.
                if (socket != null && socket.Connected)
                {
                    var num = socket.Send(buffer, 0, buffer.Length, SocketFlags.None);
                    logger.Info($"发送样本到达消息,样本号:{sampleId},架号:{rackId},仪器id:{analyzerNumber},仪器类型:{instrumentType},长度:{num}");
                }
                else
                {
                    logger.Error($"发送样本到达消息时虚拟仪器未连接,样本号:{sampleId}");
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller never sees an exception.
                logger.Error(ex, "发送样本到达消息时发生错误");
            }
        }

        /// <summary>
        /// 样本到达消息转字节：头(12) 仪器类型@12 仪器号@16 架号ASCII@20(4) 位置@24；
        /// 每个样本54字节@28+54i：样本号ASCII(32) 状态@+32 保留(18)@+36
        /// </summary>
        public static byte[] SampleArrivalToBytes(SampleArrival sa)
        {
            // The buffer is sized from MessageLength, so that value must be at least 28 + 54 ×
            // body count, or a later Array.Copy throws.
            var buffer = new byte[sa.MsgHeader.MessageLength];
            RALMETECProtocolMessageService.WriteHeader(buffer, sa.MsgHeader);
            // BitConverter writes in the machine's byte order, which is little-endian on common
            // Windows hardware.
            Array.Copy(BitConverter.GetBytes(sa.InstrumentType), 0, buffer, 12, 4);
            Array.Copy(BitConverter.GetBytes(sa.AnalyzerNumber), 0, buffer, 16, 4);
            var bytes = Encoding.ASCII.GetBytes(sa.RackID ?? "");
            // The rack ID is cut to 4 ASCII bytes. A shorter ID such as "R12" fills bytes 20–22
            // and leaves byte 23 zero.
            Array.Copy(bytes, 0, buffer, 20, Math.Min(bytes.Length, 4));
            Array.Copy(BitConverter.GetBytes(sa.Position), 0, buffer, 24, 4);
            for (var i = 0; i < sa.ArrivalBodys.Count; i++)
            {
                var num = 28 + i * 54;
                bytes = Encoding.ASCII.GetBytes(sa.ArrivalBodys[i].SampleID ?? "");
                // The sample ID takes up to 32 ASCII bytes, and any unused bytes stay zero.
                Array.Copy(bytes, 0, buffer, num, Math.Min(bytes.Length, 32));
                Array.Copy(BitConverter.GetBytes(sa.ArrivalBodys[i].ResultStatus), 0, buffer, num + 32, 4);
                // Unused must hold at least 18 bytes, or the copy throws.
                Array.Copy(sa.ArrivalBodys[i].Unused, 0, buffer, num + 36, 18);
            }
            return buffer;
        }

        /// <summary>
        /// 绕圈样本发送完成消息
        /// </summary>
        public void TestDoneMessageCircle(TestDoneInformation info)
        {
            logger.Info($"绕圈样本发送完成消息,样本号:{info.strSampleid},仪器id:{info.InstrumentID},项目数:{info.list?.Count}");
            // A null item list is replaced by an empty one and a null rack ID by "", so the sender
            // always gets non-null values.
            RALMETECProtocolMessageService.Instance.SendTestDoneMessage(info.strSampleid, info.InstrumentID, info.list ?? new List<TestDoneBody>(),
                info.InstrumentType, msg => logger.Info(msg), info.RackID ?? "", info.Position);
        }
    }
}
