/*
 * Builds binary messages for the RALMETEC instrument link and sends them over the socket held in
 * AppData.Instance.VirRALMETECSocket. Each public method fills a model object and serializes it at
 * fixed byte offsets after a 12-byte header written by WriteHeader. It then sends only the first
 * MessageLength bytes of the resulting buffer. SendTestAvailabilityUpdate writes one body per test
 * name, and SendTestDoneMessage writes one body per TestDoneBody. Failures, and for the
 * availability update the sent length, go to the optional callback and the log; exceptions raised
 * while building or sending are caught and reported there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using MelneRo;
using NLog;

namespace SMARTQC.Services
{
    /// <summary>
    /// IDC协议消息服务
    /// 负责通过IDC协议发送检测可用性更新和检测完成消息
    /// </summary>
    public class RALMETECProtocolMessageService
    {
        private static readonly object _lock = new object();
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static RALMETECProtocolMessageService _instance;

        private RALMETECProtocolMessageService()
        {
        }

        /// <summary>
        /// 获取单例实例
        /// </summary>
        public static RALMETECProtocolMessageService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new RALMETECProtocolMessageService();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 发送检测可用性更新消息
        /// </summary>
        /// <param name="strTestNames">检测项目名称</param>
        /// <param name="intInsID">仪器ID</param>
        /// <param name="materialtype">材料类型</param>
        /// <param name="instrumenttype">仪器类型</param>
        /// <param name="updateMsgCallback">消息更新回调，用于向调用方发送实时消息</param>
        public void SendTestAvailabilityUpdate(string strTestNames, int intInsID, int materialtype, int instrumenttype,
            Action<string> updateMsgCallback = null)
        {
            try
            {
                var buffer = new byte[4096];
                var listtabody = new List<TestAvaUpdateBody>();

                // Names may be separated by commas, spaces or both, and empty pieces are removed.
                // So "GLU, ALT" gives two tests, while a string of separators alone gives none and
                // a 28-byte message with a zero count.
                var listTests = strTestNames.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (var i = 0; i < listTests.Length; i++)
                {
                    var body = new TestAvaUpdateBody();
                    // ChemID is the raw ASCII of the name; the body layout gives it the 12 bytes
                    // before MaterialType.
                    body.ChemID = Encoding.ASCII.GetBytes(listTests[i]);
                    // Every listed test goes out with Enabled and TestState set to 1; only
                    // MaterialType varies with the arguments.
                    body.Enabled = BitConverter.GetBytes(1);
                    body.TestState = BitConverter.GetBytes(1);
                    body.MaterialType = BitConverter.GetBytes(materialtype);

                    // string.Join over byte arrays logs the decimal byte values run together, not
                    // the text.
                    logger.Info("TestAvaUpdateBody,ChemID:" + string.Join("", body.ChemID) + ",Enabled:" +
                                string.Join("", body.Enabled) + ",TestState:" + string.Join("", body.TestState) +
                                ",MaterialType:" + string.Join("", body.MaterialType));
                    listtabody.Add(body);
                }

                // The length is the 28-byte fixed part plus 24 bytes per test, so three tests give
                // 28 + 72 = 100.
                var messageHeader = new MessageHeader
                {
                    MessageLength = 28 + 24 * listtabody.Count,
                    MessageID = 7703,
                    TransactionID = 1122
                };
                // ToBuffer returns a 1 MiB array, but only MessageLength bytes of it are sent
                // below.
                buffer = ToBuffer(new TestAvailabilityUpdate
                {
                    AnalyzerNumber = intInsID,
                    InstrumentType = instrumenttype,
                    TestsNumber = listtabody.Count,
                    ListTestBodys = listtabody,
                    MsgHeader = messageHeader
                });

                // Sends only while the socket exists and reports Connected; otherwise nothing is
                // sent and the failure goes to the callback and the log.
                if (AppData.Instance.VirRALMETECSocket != null && AppData.Instance.VirRALMETECSocket.Connected)
                {
                    // Send returns the number of bytes accepted, and that count is what the
                    // callback and the log report.
                    var num = AppData.Instance.VirRALMETECSocket.Send(buffer, 0, messageHeader.MessageLength,
                        SocketFlags.None);
                    var message = $"发送长度{num}：项目{strTestNames}";
                    // 调用回调发送消息更新
                    updateMsgCallback?.Invoke(message);
                    logger.Info($"TestStateUpdate,发送长度:{num},项目:{strTestNames}");
                }
                else
                {
                    var errorMessage = $"虚拟项目仪器连接为空，虚拟仪器未连接";
                    // 调用回调发送消息更新
                    updateMsgCallback?.Invoke(errorMessage);
                    logger.Error($"虚拟项目仪器连接为空，虚拟仪器未连接");
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or sending, including a null strTestNames failing
                // at Split, lands here and reaches the callback as error: followed by its message.
                var errorMsg = $"error:{ex.Message}";
                // 调用回调发送消息更新
                updateMsgCallback?.Invoke(errorMsg);
                logger.Error(ex, $"TestStateUpdateERROR:");
            }
        }

        /// <summary>
        /// 写消息头：长度、消息ID、事务ID(小端int32)
        /// </summary>
        internal static void WriteHeader(byte[] buffer, MessageHeader header)
        {
            // Offsets 0, 4 and 8 hold the length, message ID and transaction ID as 4-byte ints in
            // BitConverter's machine byte order, so every message body starts at offset 12.
            Array.Copy(BitConverter.GetBytes(header.MessageLength), 0, buffer, 0, 4);
            Array.Copy(BitConverter.GetBytes(header.MessageID), 0, buffer, 4, 4);
            Array.Copy(BitConverter.GetBytes(header.TransactionID), 0, buffer, 8, 4);
        }

        /// <summary>
        /// 将测试可用性更新对象转换为字节数组
        /// </summary>
        private static byte[] ToBuffer(TestAvailabilityUpdate test)
        {
            var buffer = new byte[1048576];
            WriteHeader(buffer, test.MsgHeader);
            // After the header come the instrument type at 12, the analyzer number at 16 and the
            // test count at 20. Bytes 24 to 27 stay zero, and the first body starts at 28.
            Array.Copy(BitConverter.GetBytes(test.InstrumentType), 0, buffer, 12, 4);
            Array.Copy(BitConverter.GetBytes(test.AnalyzerNumber), 0, buffer, 16, 4);
            Array.Copy(BitConverter.GetBytes(test.TestsNumber), 0, buffer, 20, 4);
            for (var i = 0; i < test.ListTestBodys.Count; i++)
            {
                // Body i starts at 28 + 24i. For example, the third body (i = 2) starts at 76,
                // with ChemID at 76, MaterialType at 88, Enabled at 92 and TestState at 96.
                var num = 28 + i * 24;
                // Only as many ChemID bytes as the name has are copied; the rest of its 12-byte
                // slot stays zero from the newly allocated array.
                Array.Copy(test.ListTestBodys[i].ChemID, 0, buffer, num, test.ListTestBodys[i].ChemID.Length);
                Array.Copy(test.ListTestBodys[i].MaterialType, 0, buffer, num + 12, 4);
                Array.Copy(test.ListTestBodys[i].Enabled, 0, buffer, num + 16, 4);
                Array.Copy(test.ListTestBodys[i].TestState, 0, buffer, num + 20, 4);
            }

            return buffer;
        }

        /// <summary>
        /// 发送检测完成消息
        /// </summary>
        /// <param name="strSampleID">样本ID</param>
        /// <param name="intInsID">仪器ID</param>
        /// <param name="listTD">检测完成项目列表</param>
        /// <param name="instrumentType">仪器类型</param>
        /// <param name="updateMsgCallback">消息更新回调，用于向调用方发送实时消息</param>
        /// <param name="rackID">试管架ID</param>
        /// <param name="samplePosition">样本位置</param>
        public void SendTestDoneMessage(string strSampleID, int intInsID, List<TestDoneBody> listTD, int instrumentType,
            Action<string> updateMsgCallback = null, string rackID = "", int samplePosition = 0)
        {
            try
            {
                var buffer = new byte[2048];

                var messageHeader = new MessageHeader();
                var testDone = new TestDone();

                messageHeader.MessageID = 7713;
                messageHeader.TransactionID = 1122;
                // The length is the 68-byte fixed part plus 20 bytes per done body, so two tests
                // give 68 + 40 = 108.
                messageHeader.MessageLength = 68 + 20 * listTD.Count;

                testDone.ListDoneBodys = listTD;
                testDone.MsgHeader = messageHeader;
                testDone.InstrumentType = instrumentType;
                testDone.NumberOfTests = listTD.Count;
                // rackID defaults to an empty string and samplePosition to 0, which leaves those
                // fields as zero bytes.
                testDone.RackID = rackID;
                testDone.SampleID = strSampleID;
                testDone.SamplePostion = samplePosition;
                testDone.AnalyzerNumber = intInsID;

                // TestDoneToBytes uses a fixed 2048-byte array, so (2048 - 68) / 20 = 99 bodies
                // fit; more make Array.Copy throw, and the catch below reports that.
                buffer = TestDoneToBytes(testDone);

                if (AppData.Instance.VirRALMETECSocket != null && AppData.Instance.VirRALMETECSocket.Connected)
                {
                    // Unlike the availability update, success here is only logged; the callback is
                    // called only on the two failure paths.
                    var num = AppData.Instance.VirRALMETECSocket.Send(buffer, 0, testDone.MsgHeader.MessageLength,
                        SocketFlags.None);
                    logger.Info($"发送test done消息,样本号:{strSampleID},仪器id:{intInsID},仪器类型:{instrumentType},长度:{num}");
                }
                else
                {
                    var errorMessage = $"在发送testdone消息时,仪器连接意外断开，无法发送TestDone信息，请重启软件";
                    // 调用回调发送消息更新
                    updateMsgCallback?.Invoke(errorMessage);
                    logger.Error($"在发送testdone消息时,仪器连接意外断开，无法发送TestDone信息，请重启软件");
                }
            }
            catch (Exception ex)
            {
                // A null listTD fails at listTD.Count and also ends up here.
                var errorMsg = $"在发送testdone消息时:{ex.Message}";
                // 调用回调发送消息更新
                updateMsgCallback?.Invoke(errorMsg);
                logger.Error(ex, "发送完成消息时发生错误");
            }
        }

        /// <summary>
        /// 将测试完成对象转换为字节数组
        /// </summary>
        private static byte[] TestDoneToBytes(TestDone td)
        {
            var buffer = new byte[2048];

            WriteHeader(buffer, td.MsgHeader);
            Array.Copy(BitConverter.GetBytes(td.InstrumentType), 0, buffer, 12, 4);
            Array.Copy(BitConverter.GetBytes(td.AnalyzerNumber), 0, buffer, 16, 4);

            // RackID is written as ASCII at offset 20, which leaves it the 4 bytes before
            // SamplePosition at 24.
            var bytes = Encoding.ASCII.GetBytes(td.RackID);
            Array.Copy(bytes, 0, buffer, 20, bytes.Length);

            Array.Copy(BitConverter.GetBytes(td.SamplePostion), 0, buffer, 24, 4);
            Array.Copy(BitConverter.GetBytes(td.NumberOfTests), 0, buffer, 28, 4);

            // SampleID goes at offset 32 and has 32 bytes before DoneStatus at 64; shorter IDs are
            // zero-padded by the newly allocated array.
            bytes = Encoding.ASCII.GetBytes(td.SampleID);
            Array.Copy(bytes, 0, buffer, 32, bytes.Length);

            Array.Copy(BitConverter.GetBytes(td.DoneStatus), 0, buffer, 64, 4);

            for (var i = 0; i < td.ListDoneBodys.Count; i++)
            {
                // Body i starts at 68 + 20i, with 16 bytes of ASCII ChemID followed by
                // ResultStatus at +16. For example, i = 1 puts ChemID at 88 and ResultStatus at
                // 104.
                var num = 68 + i * 20;
                bytes = Encoding.ASCII.GetBytes(td.ListDoneBodys[i].ChemID);
                Array.Copy(bytes, 0, buffer, num, bytes.Length);

                Array.Copy(BitConverter.GetBytes(td.ListDoneBodys[i].ResultStatus), 0, buffer, num + 16, 4);
            }

            return buffer;
        }
    }
}
