/*
 * Runs a TCP listener for track messages and turns the '|'-separated messages it receives into
 * actions for QC samples. CnxTrackConn starts the listener. AcceptTrackConnect passes each
 * accepted socket to RecieveTrackMessage. That method replies with ack and sends each cleaned text
 * message to AnaLisisTrackMessage on its own task. AnaLisisTrackMessage parses the fields, can
 * copy the message into a LIS result file, and passes message IDs 101 and 103 to handlers. The
 * handlers write location data, delete or update test programming, write order files and send
 * test-done messages through RALMETECProtocolMessageService. Shared state lives in
 * AppData.Instance and in the file counter, and status text goes to the callback stored by
 * CnxTrackConn.
 */
using RALMETECBll;
using MelneRo;
using Model;
using Model.APIModel;
using Instrument = Model.APIModel.Instrument;
using RMSBll;
using RMSModel;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Bll;
using Common;
using NLog;

namespace SMARTQC.Services
{
    /// <summary>
    /// Singleton service. One instance holds the status callback and the file counter, and every
    /// connection and message task started here uses that instance.
    /// </summary>
    public class CnxTrackService
    {
        /// <summary>
        /// Created lazily by Instance and never replaced afterwards.
        /// </summary>
        private static CnxTrackService _instance = null;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Guards only the creation of _instance.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Stays null until CnxTrackConn passes both of its checks, so UpdateMessage discards all
        /// text before then.
        /// </summary>
        private Action<string> updateMessageCallback;
        /// <summary>
        /// Bytes sent back to the peer after each received frame. Because the field is static,
        /// every connection sends the same array.
        /// </summary>
        private static byte[] ack = QcUtility.GetInt2Byte(6);
        /// <summary>
        /// Sequence number for the track files written by WriteTrackMessageToLis. It increases only
        /// after a file is written and wraps back to 1 once it reaches 99999.
        /// </summary>
        private int count = 1;

        /// <summary>
        /// 轨道消息信息类
        /// </summary>
        private class TrackMessageInfo
        {
            /// <summary>位置信息</summary>
            public string Location { get; set; }
            /// <summary>消息ID</summary>
            public int MsgID { get; set; }
            /// <summary>样本条码</summary>
            public string SampleID { get; set; }
            /// <summary>位置</summary>
            public int Position { get; set; }
            /// <summary>仪器名称</summary>
            public string InstrumentName { get; set; }
        }

        /// <summary>
        /// Private, so Instance is the only way to get an object of this class.
        /// </summary>
        private CnxTrackService() { }

        /// <summary>
        /// Double-checked locking. The outer null test avoids taking the lock on most reads. The
        /// inner test stops two threads that both passed the outer test from each creating an
        /// instance.
        /// </summary>
        public static CnxTrackService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new CnxTrackService();
                        }
                    }
                }
                return _instance;
            }
        }


        /// <summary>
        /// 更新消息，通过委托回调
        /// </summary>
        private void UpdateMessage(string message)
        {
            // With no callback registered, status text is dropped without error.
            if (updateMessageCallback != null)
            {
                // Errors thrown by the callback are logged and swallowed, so a failing display
                // handler cannot end the accept or receive loops that call this method.
                try
                {
                    updateMessageCallback(message);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "调用消息更新回调时发生错误: " + message);
                }
            }
        }

        /// <summary>
        /// Entry point that starts the listener once. It returns before anything else when the Cnx
        /// connection is disabled or the automation type name is not exactly "POWER EXPRESS", and
        /// in both cases the callback is not stored.
        /// </summary>
        public void CnxTrackConn(Action<string> callback)
        {
            //是否启用link_track端口
            if (!AppData.Instance.Configuration.Connect_Cnx)
            {
                return;
            }
            //流水线中PE才启用link_track端口
            if (AppData.Instance.AutomationType.automation_type_name != "POWER EXPRESS")
            {
                return;
            }
            // 保存回调以便在需要时调用UpdateMessage
            updateMessageCallback = callback;
            // From here on UpdateMessage reaches the caller's callback, so the start-up messages
            // below are shown.
            logger.Info("流水线类型:{type}", AppData.Instance.AutomationType.automation_type_name);
            logger.Info("流水线类型为PE,连接CnxTrack");
            try
            {
                // IPAddress.Any binds the port on every local IPv4 interface.
                IPAddress ip = IPAddress.Any;
                int port = AppData.Instance.Configuration.Cnx_Port;
                IPEndPoint point = new IPEndPoint(ip, port);
                Socket sk = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                sk.Bind(point);
                // Backlog of 1: at most one pending connection waits in the queue while another is
                // being accepted.
                sk.Listen(1);
                UpdateMessage("CNX TRACK 服务器启动成功,等待cennexus连接.....");

                // The accept loop blocks, so it runs on a pool thread and CnxTrackConn returns
                // right after binding. A bind failure, such as a port already in use, is caught
                // below and reported instead.
                Task.Run(() =>
                {
                    AcceptTrackConnect(sk);
                });
            }
            catch (Exception ex)
            {
                UpdateMessage(ex.Message);
                logger.Error(ex, "CnxTrackConn:");
            }
        }

        /// <summary>
        /// Accepts connections forever. Each accepted socket overwrites
        /// AppData.Instance.TrackConnectSocket, so other code that sends through that property uses
        /// the most recent connection. Any exception, including one from Accept, ends the loop and
        /// no further connections are accepted.
        /// </summary>
        private void AcceptTrackConnect(object socket)
        {
            try
            {
                Socket sk = socket as Socket;
                while (true)
                {
                    Task.Delay(1).Wait();
                    // Blocks until a peer connects.
                    AppData.Instance.TrackConnectSocket = sk.Accept();
                    UpdateMessage("√" + AppData.Instance.TrackConnectSocket.RemoteEndPoint + ":CNX TRACK连接成功！");
                    // Each connection gets its own receive task, so the loop can return to Accept
                    // at once.
                    Task.Run(() =>
                    {
                        RecieveTrackMessage(AppData.Instance.TrackConnectSocket);
                    });
                }
            }
            catch (Exception ex)
            {
                UpdateMessage(ex.Message);
                logger.Error(ex, "AcceptTrackConnectError:" + ex.Message);
            }
        }

        /// <summary>
        /// Receive loop for one connection. Each Receive call is handled as one complete frame. The
        /// 1 MB buffer is reused for every read, and the socket is closed when the peer disconnects
        /// or a read or send fails.
        /// </summary>
        private void RecieveTrackMessage(object o)
        {
            var socket = o as Socket;
            try
            {
                byte[] result = new byte[1024 * 1024];
                while (true)
                {
                    if (socket.Connected)
                    {
                        var length = 0;
                        try
                        {
                            // Reads whatever has arrived, up to the buffer size. Bytes from two
                            // frames that arrive together are handled as one frame.
                            length = socket.Receive(result, 0, result.Length, SocketFlags.None);
                            // A zero-length read means the peer closed the connection in an
                            // orderly way, so the socket is closed and the task ends.
                            if (length == 0) { UpdateMessage("Cennexus连接退出"); socket.Close(); return; }
                            // One-byte frames are control bytes. Every value is answered with ack
                            // except 0x06, which gets no reply.
                            if (length == 1)
                            {
                                var onemsg = result[0];
                                switch (onemsg)
                                {
                                    case 0x01:
                                        socket.Send(ack);
                                        break;
                                    case 0x02:
                                        socket.Send(ack);
                                        break;
                                    case 0x03:
                                        socket.Send(ack);
                                        break;
                                    case 0x04:
                                        socket.Send(ack);
                                        break;
                                    case 0x06:

                                        break;
                                    default:
                                        socket.Send(ack);
                                        break;
                                }
                            }
                            // Longer frames carry text. The first two bytes are dropped, and of
                            // the rest only bytes above 31 are kept, so control characters such as
                            // CR and LF disappear. Example: the 6 bytes X, Y, 'M', '|', CR, 'A'
                            // become res of 4 bytes and strmsg "M|A".
                            if (length > 1)
                            {
                                var res = new byte[length - 2];
                                Array.Copy(result, 2, res, 0, length - 2);
                                string strmsg = "";
                                for (int i = 0; i < length - 2; i++)
                                {
                                    if (Convert.ToInt32(res[i]) > 31)
                                    {
                                        // Each byte is cast directly to a char, so no multi-byte
                                        // text decoding is done.
                                        strmsg = strmsg + (char)res[i];
                                    }
                                }
                                logger.Info(strmsg);
                                // The frame is acknowledged before it is analysed. Analysis runs
                                // on its own task, so slow handlers do not delay the next Receive.
                                socket.Send(ack);
                                Task.Run(() => AnaLisisTrackMessage(strmsg));
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed read or send is reported and ends this connection's task
                            // after the socket is closed.
                            UpdateMessage(ex.Message);
                            UpdateMessage("Cennexus连接退出");
                            logger.Fatal(ex);
                            socket.Close();
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch closes the socket for exceptions not handled by the inner one,
                // such as when the passed object is not a Socket.
                UpdateMessage("ERROR_RecieveTrackMessage:" + ex.Message);
                UpdateMessage("Cennexus连接退出");
                logger.Error(ex, "RecieveTrackMessage,Cennexus连接退出");
                socket.Close();
            }
        }

        /// <summary>
        /// 解析轨道消息，提取关键信息到结构体
        /// </summary>
        private TrackMessageInfo ParseTrackMessage(string msg)
        {
            // Field positions are fixed by index. Missing fields give "" or 0 instead of throwing.
            // Example: "M|x|103|QC1^A|..." with 15 or more fields gives MsgID 103 and SampleID
            // "QC1", Position from field 10 and Location from field 14 with '^' trimmed from both
            // ends.
            var parts = msg.Split('|');
            return new TrackMessageInfo
            {
                Location = parts.Length > 14 ? parts[14]?.Trim('^') ?? "" : "",
                MsgID = parts.Length > 2 && int.TryParse(parts[2], out var msgId) ? msgId : 0,
                SampleID = parts.Length > 3 ? parts[3]?.Split('^')[0] ?? "" : "",
                Position = parts.Length > 10 && int.TryParse(parts[10]?.Trim(), out var pos) ? pos : 0,
            };
        }

        /// <summary>
        /// 分析轨道消息的主方法，根据消息类型分发处理
        /// </summary>
        private async Task AnaLisisTrackMessage(string msg)
        {
            // Runs as a fire-and-forget task, so every exception from the handlers is caught and
            // logged here and never reaches the receive loop.
            try
            {
                logger.Trace($"轨道消息是{msg},=====");
                // Parsing is done before the length checks because ParseTrackMessage accepts short
                // messages without failing.
                var trackInfo = ParseTrackMessage(msg);
                var parts = msg.Split('|');
                // A message with no '|' is dropped without any message to the user.
                if (parts.Length <= 1) return;

                switch (parts[0])
                {
                    // "M" records need at least 5 fields. The file copy is written before
                    // dispatch, so it exists even if a handler below throws.
                    case "M":
                        if (parts.Length <= 4) return;
                        logger.Info($"[HandleMessageTypeM]消息类型为{trackInfo.MsgID},样本:{trackInfo.SampleID}");

                        // 统一写入轨道消息到文件
                        WriteTrackMessageToLis(string.Join("|", parts));

                        // Only 101 and 103 trigger actions. 106 and every other ID are accepted
                        // and ignored.
                        switch (trackInfo.MsgID)
                        {
                            case 101:
                                HandleMsgID101(trackInfo, parts);
                                break;
                            case 103:
                                HandleMsgID103(trackInfo, parts);
                                break;
                            case 106:
                                break;
                        }
                        break;
                    // Header and terminator records are expected and ignored.
                    case "H":
                    case "L":
                        break;
                    // Any other first field is reported to the user as a format error.
                    default:
                        UpdateMessage("tracking message format error,please contact fse");
                        logger.Error("[AnaLisisTrackMessage]tracking message format error,please contact fSE");
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
            }
        }

        /// <summary>
        /// 写入轨道消息到LIS文件
        /// </summary>
        private void WriteTrackMessageToLis(string msg)
        {
            // Off unless the SendTrackMessageToLis setting is true. The default passed here is
            // false.
            if (!Utils.GetConfig<bool>("SendTrackMessageToLis", false))
            {
                return;
            }
            try
            {
                string[] strmsgs;
                // Wraps the counter before it is used in a file name, so it stays between 1 and
                // 99999.
                if (count >= 99999) count = 1;

                // The file holds three lines: a header record, the track message unchanged, and a
                // terminator. The header text changes only by whether automation_type_id equals 6.
                if (AppData.Instance.AutomationModel.automation_type_id == 6)
                {
                    strmsgs = new string[] { $"H|\\^&|||REMISOL||||||UPLOAD_SIGN=1\\INTERPRETATION_FLAG=0\\INSTRUMENT_FLAG=1|P|1|{DateTime.Now:yyyyMMddHHmmss}", msg, "L|1" };
                }
                else
                {
                    strmsgs = new string[] { $"H|\\^&|||REMISOL^66||||||UPLOAD_SIGN=0\\INTERPRETATION_FLAG=0\\INSTRUMENT_FLAG=0|P|1|{DateTime.Now:yyyyMMddHHmmss}", msg, "L|1" };
                }

                // The path is checked after the lines are built. With no path, nothing is written
                // and the counter does not move.
                if (string.IsNullOrWhiteSpace(AppData.Instance.Configuration.LisResult_File_Path))
                {
                    logger.Error("[WriteTrackMessageToLis]LisResult_File_Path配置为空，无法写入文件");
                    UpdateMessage("LisResult_File_Path配置为空，无法写入轨道消息文件");
                    return;
                }

                // The name part is built from default(DateTime) and a random number from 1 to
                // 9998, so two calls with the same count still get different names.
                var time = default(DateTime).ToBinary().ToString() + new Random().Next(1, 9999).ToString();
                // count:0000 pads the counter to at least four digits, for example 7 becomes 0007,
                // while 12345 stays 12345. The data file and the ok file share the same base name
                // and differ only in extension.
                var trackmsgfile = $"{AppData.Instance.Configuration.LisResult_File_Path}track{time}{count:0000}{AppData.Instance.Configuration.Result_File_ExtendName}";
                var okfile = $"{AppData.Instance.Configuration.LisResult_File_Path}track{time}{count:0000}{AppData.Instance.Configuration.Okfile_ExtendName}";
                FileHelper.WriteResultLinesFile(trackmsgfile, strmsgs, okfile);
                // Advanced only after FileHelper.WriteResultLinesFile returns, so a failed write
                // reuses the same counter value next time.
                count++;
                logger.Info($"[WriteTrackMessageToLis]成功写入轨道消息文件: {trackmsgfile}");
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"[WriteTrackMessageToLis]写入轨道消息文件失败，消息内容: {msg}");
                UpdateMessage($"写入轨道消息文件失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 处理消息101 - 质控样本进线
        /// </summary>
        private void HandleMsgID101(TrackMessageInfo info, string[] strmsgs)
        {
            // Messages for samples that QcUtility does not treat as QC samples are ignored.
            if (!QcUtility.IsQCSample(info.SampleID)) return;

            // Three independent steps follow, each behind its own condition: the location insert
            // when the MQ connection is open, the cancel order, and the removal of virtual tests.
            // A sample can trigger any combination of them.
            if (AppData.Instance.MQConn != null && AppData.Instance.MQConn.IsOpen)
            {
                var bll = new LocationBll();
                // automation_code is parsed with int.Parse. A non-numeric code throws here, and
                // the exception is caught in AnaLisisTrackMessage.
                bll.APIInsertInto(AppData.Instance.MQConn, info.MsgID, strmsgs,
                    int.Parse(AppData.Instance.AutomationModel.automation_code));
                UpdateMessage("收到质控样本：" + info.SampleID + "进线信息，写入数据");
                logger.Info("101[HandleMsgID101]收到质控样本：" + info.SampleID + "进线信息，写入数据");
            }

            if (AppData.Instance.Configuration.Send_Cancel_Order)
            {
                logger.Info($"101[HandleMsgID101]质控样本:{info.SampleID},发cancel消息给remisol:{AppData.Instance.Configuration.Send_Cancel_Order}");
                SendCancelOrderBeckman(info.SampleID, AppData.Instance.Configuration.Auto_Retrive_Code);
            }

            // When RemapDeleteOutB is enabled, every virtual test for the sample is deleted,
            // because no test name is passed.
            if (Utils.GetConfig<bool>("RemapDeleteOutB", false))
            {
                logger.Info($"101[HandleMsgID101]质控样本:{info.SampleID},RemapDeleteOutB消息给remislol:{Utils.GetConfig<bool>("RemapDeleteOutB", false)}");
                new TestProgBll().DeleteVirTest(info.SampleID);
                UpdateMessage("质控样本：" + info.SampleID + "进线信息,删除虚拟项目");
                logger.Info("101[HandleMsgID101]质控样本：" + info.SampleID + "进线信息，删除虚拟项目");
            }
        }

        /// <summary>
        /// 处理消息103 - 质控样本状态改变
        /// </summary>
        private void HandleMsgID103(TrackMessageInfo tk_info, string[] strmsgs)
        {
            //【生化模式】质控样本状态改变时，写入数据并发送testdone消息（根据轨道消息）
            if (QcUtility.IsQCSample(tk_info.SampleID) && strmsgs.Length > 15)
            {
                // The QC branch requires at least 16 fields, which also makes strmsgs[9] safe to
                // read below.
                logger.Info("【样本状态改变】轨道原始信息：[" + string.Join("|", strmsgs) + "]");
                UpdateMessage("【样本状态改变】收到质控样本：" + tk_info.SampleID + "轨道信息，写入数据");
                // In this branch the insert runs without checking whether AppData.Instance.MQConn
                // is open.
                new LocationBll().APIInsertInto(AppData.Instance.MQConn, tk_info.MsgID, strmsgs,
                    int.Parse(AppData.Instance.AutomationModel.automation_code));
                // The chemistry-mode test-done path runs only when Send_Donemessage_Bytrackmessage
                // is set.
                if (AppData.Instance.Configuration.Send_Donemessage_Bytrackmessage)
                {
                    HandleTrackMessageDoneMessage(tk_info);

                }
                //【免疫模式】当样本到达免疫仪器时，根据轨道消息信号发送testdone消息
                if (int.Parse(strmsgs[9].Trim()) == 7)
                {
                    // Runs when field 9, trimmed and parsed as an integer, equals 7. It is
                    // independent of the setting above, so both paths can run for one message.
                    HandleSampleArrivedAtInstrument(tk_info);
                }

                //进冰箱后更新状态
                HandleRefrigerated(tk_info);

                // The QC branch returns here, so the recycle and offline checks below only ever
                // see non-QC samples.
                UpdateMessage("【样本状态改变】收到质控样本：" + tk_info.SampleID + "位置信息，写入数据");
                return;
            }
            //样本复检
            if (AppData.Instance.Configuration.Circle_Sample
                && tk_info.Location == AppData.Instance.Configuration.Circle_Trackmessage
                && new SampleCircleBll().IsCircleSample(tk_info.SampleID, AppData.Instance.Configuration.Max_Circle))
            {
                // .Wait() blocks this analysis task until HandleCircleSample finishes, which
                // includes its 30-second delay.
                HandleCircleSample(tk_info).Wait();
                return;
            }

            //线外项目逻辑解析
            if (AppData.Instance.Configuration.Off_Line_Test && int.Parse(strmsgs[9].Trim()) == 7)
            {
                // strmsgs[9] is read in the condition above without a length check. A message with
                // fewer than 10 fields throws there, and the exception ends up in
                // AnaLisisTrackMessage's catch.
                HandleOfflineTest(tk_info, strmsgs);
            }
        }


        /// <summary>
        /// 【生化模式】处理轨道消息触发的质控样本完成消息
        /// </summary>
        private void HandleTrackMessageDoneMessage(TrackMessageInfo tk_info)
        {
            // Sends test-done messages for each instrument the QC sample last entered. It proceeds
            // only if DoneMessageAndSamples has an entry for this sample whose message contains
            // the current Location.
            logger.Info($"【质控模式生化】根据轨道消息发送完成消息:{AppData.Instance.Configuration.Send_Donemessage_Bytrackmessage}");
            if (!DoneMessageAndSamplesContain(tk_info.SampleID, tk_info.Location))
            {
                logger.Info("【质控模式生化】质控品：" + tk_info.SampleID + "和消息：" + tk_info.Location + "末找到");
                return;
            }
            UpdateMessage("质控品：" + tk_info.SampleID + "和消息：" + tk_info.Location + "找到");
            logger.Info("【质控模式生化】样本条码:" + tk_info.SampleID + ",消息:" + tk_info.Location + ",消息检查为true");
            // GetInstruments picks the instruments for this sample out of the cached
            // AppData.Instance.Instruments list.
            var instrumentmodes = new Bll.InstrumentBll().GetInstruments(tk_info.SampleID, AppData.Instance.Instruments);
            if (instrumentmodes == null || instrumentmodes.Count == 0)
            {
                UpdateMessage("【质控模式生化】根据质控品" + tk_info.SampleID + "未找到最近进入的仪器信息");
                return;
            }
            logger.Info($"【质控模式生化】根据流水线:{AppData.Instance.AutomationModel.automation_name},质控条码:{tk_info.SampleID},找到仪器列表"
                + string.Join(",", instrumentmodes.Select(i => i.instrument_name).ToList().ToArray()));
            // For each instrument, the virtual test is looked up by its line position, a test-done
            // message is sent for that virtual test only, and then the sample's programming is
            // cleared.
            foreach (Instrument instrumentmode in instrumentmodes)
            {
                InstrumentAndTestName realInstrumentName_VirTestName = new InstrumentAndTestName();
                try
                {
                    // Returns null when no mapping exists for the position.
                    realInstrumentName_VirTestName = GetInstrumentAndTestName(instrumentmode.automation_position);
                    logger.Info($"【质控模式生化】根据仪器{instrumentmode.instrument_name}在流水线位置:{instrumentmode.automation_position},找到虚拟项目{realInstrumentName_VirTestName.TestName}");
                }
                catch (Exception ex)
                {
                    UpdateMessage("【质控模式生化】在根据仪器在流水线位置查找虚拟项目时发生错误" + ex.Message);
                }
                // A null mapping ends the whole method, so instruments later in the list are
                // skipped as well.
                if (realInstrumentName_VirTestName == null)
                {
                    UpdateMessage("【质控模式生化】找不到虚拟项目，qc样本可以会被放到pending rack");
                    return;
                }
                List<TestDoneBody> listtestdone = new List<TestDoneBody>{new TestDoneBody
                {
                    ChemID=realInstrumentName_VirTestName.TestName,//这里只发虚拟项目的完成消息
                    ResultStatus=0
                }};

                // Matches every cached QC sample row with this barcode. Only the first row is used
                // for the type and only_send_vir checks below.
                var samplemode = AppData.Instance.QcSamples.Where(x => x.qc_sample_no == tk_info.SampleID).ToList();
                logger.Info($"【质控模式生化】将发送testdone消息,质控条码:{tk_info.SampleID},仪器在流水线位置:{instrumentmode.automation_position},仪器类型:{realInstrumentName_VirTestName.InstrumentType},测试项目:{listtestdone[0].ChemID}");
                logger.Info($"【质控模式生化】发送testdone消息,质控条码:{tk_info.SampleID},仪器在流水线位置:{instrumentmode.automation_position},仪器类型:{realInstrumentName_VirTestName.InstrumentType},测试项目:{listtestdone[0].ChemID}");
                UpdateMessage($"【质控模式生化】发送testdone消息,质控条码:{tk_info.SampleID},仪器在流水线位置:{instrumentmode.automation_position},仪器类型:{realInstrumentName_VirTestName.InstrumentType},测试项目:{listtestdone[0].ChemID}");
                RALMETECProtocolMessageService.Instance.SendTestDoneMessage(tk_info.SampleID, instrumentmode.automation_position,
                    listtestdone, realInstrumentName_VirTestName.InstrumentType, UpdateMessage);//回复虚拟的样本完成信息
                //重新编程时，清除编号相同的虚拟项目，如果是手工加样，清除品种指定的项目，如果是其它情况，清除编号相同的虚拟项目
                if (samplemode.Count > 0 && samplemode[0].sample_type.ToUpper() != "U")
                {
                    logger.Info($"【质控模式生化】删除虚拟项目{tk_info.SampleID}{instrumentmode.automation_position} -> {realInstrumentName_VirTestName.TestName}");
                    UpdateMessage($"【质控模式生化】删除虚拟项目{tk_info.SampleID}{instrumentmode.automation_position} -> {realInstrumentName_VirTestName.TestName}");
                    new TestProgBll().DeleteVirTest(tk_info.SampleID, realInstrumentName_VirTestName.TestName);//只删这个自动编程时的虚拟项目
                }
                logger.Info($"【质控模式生化】删除编程{tk_info.SampleID}");
                UpdateMessage($"【质控模式生化】删除编程{tk_info.SampleID}");
                // Clears the programming status for the whole sample, not just for this
                // instrument, and runs on every pass of the loop.
                var deleteTestprogStatusRst = new TestProgBll().DeleteTestProgSatus(tk_info.SampleID);
                logger.Info($"【质控模式生化】删除编程{tk_info.SampleID},返回结果:{deleteTestprogStatusRst}");
                //是否AU多任务并行，是否取绿帽或者橙帽管，则删除CNM3000，不然样本取出仪器后，无法进入多任务并行
                if (Utils.GetConfig<string>("AU_List_Code", "").Split(',').Contains(instrumentmode.instrument_code) && samplemode.Count > 0 && samplemode[0].only_send_vir)
                {
                    List<TestDoneBody> listtestdone_cnm3000 = new List<TestDoneBody> {new TestDoneBody
                    {
                        ChemID="CNM3000",
                        ResultStatus=0
                    }};
                    RALMETECProtocolMessageService.Instance.SendTestDoneMessage(tk_info.SampleID, instrumentmode.automation_position, listtestdone_cnm3000, realInstrumentName_VirTestName.InstrumentType, UpdateMessage);
                    var deleteTestprogStatusRst_CNM3000 = new TestProgBll().DeleteTestProgSatus(tk_info.SampleID);
                    logger.Info($"【质控模式生化】删除编程CNM3000,样本:{tk_info.SampleID},仪器:{instrumentmode.instrument_code},返回结果:{deleteTestprogStatusRst_CNM3000}");
                    //更新状态为0，表示解除对自动重测的发送命令的限制
                    var updateTestprogStatusRst = new TestProgBll().UpdateAchargerSatus(tk_info.SampleID, 0, new string[] { "CNM3000" });
                    logger.Info($"【质控模式生化】更新CNM3000状态为0,样本:{tk_info.SampleID},仪器:{instrumentmode.instrument_code},返回结果:{updateTestprogStatusRst}");
                }


            }
        }

        /// <summary>
        /// ID103,【免疫模式】当样本到达免疫仪器时，根据轨道消息信号发送testdone消息
        /// </summary>
        private void HandleSampleArrivedAtInstrument(TrackMessageInfo tk_info)
        {
            //免疫生化，到仪器位置
            InstrumentAndTestName realInstrumentName_VirTestName = new InstrumentAndTestName();
            // Looks up the virtual test by the Position field of the message rather than by an
            // instrument list. With no mapping, it returns before sending anything.
            try
            {
                logger.Info($"【样本模式免疫生化】根据仪器{tk_info.Location}在流水线位置:{tk_info.Position},查找虚拟项目");
                realInstrumentName_VirTestName = GetInstrumentAndTestName(tk_info.Position);
                logger.Info($"【样本模式免疫生化】根据仪器{tk_info.Location}在流水线位置:{tk_info.Position},找到虚拟项目{realInstrumentName_VirTestName.TestName}");
            }
            catch (Exception ex)
            {
                UpdateMessage("【样本模式免疫生化】在根据仪器在流水线位置查找虚拟项目时发生错误" + ex.Message);
            }
            if (realInstrumentName_VirTestName == null)
            {
                UpdateMessage("【样本模式免疫生化】找不到虚拟项目，qc样本可以会被放到pending rack");
                return;
            }
            TestDoneBody testDoneBody = new TestDoneBody()
            {
                ChemID = realInstrumentName_VirTestName.TestName,//这里只发虚拟项目的完成消息
                ResultStatus = 0
            };

            List<TestDoneBody> listTestDoneBody = new List<TestDoneBody> { testDoneBody };
            logger.Info($"【样本模式免疫生化】将发送testdone消息,质控条码:{tk_info.SampleID},仪器在流水线位置:{tk_info.Position},仪器类型:{realInstrumentName_VirTestName.InstrumentType},测试项目:{testDoneBody.ChemID}");
            logger.Info($"【样本模式免疫生化】发送testdone消息,质控条码:{tk_info.SampleID},仪器在流水线位置:{tk_info.Position},仪器类型:{realInstrumentName_VirTestName.InstrumentType},测试项目:{listTestDoneBody[0].ChemID}");
            UpdateMessage($"【样本模式免疫生化】发送testdone消息,质控条码:{tk_info.SampleID},仪器在流水线位置:{tk_info.Position},仪器类型:{realInstrumentName_VirTestName.InstrumentType},测试项目:{listTestDoneBody[0].ChemID}");

            // Sends the virtual test-done first and then deletes that virtual test, so the delete
            // happens even if nothing is done with the send result here.
            RALMETECProtocolMessageService.Instance.SendTestDoneMessage(tk_info.SampleID, tk_info.Position,
                listTestDoneBody, realInstrumentName_VirTestName.InstrumentType, UpdateMessage);//回复虚拟的样本完成信息
            //用仪器位置查询虚拟项目比较合理
            logger.Info($"【样本模式免疫生化】删除虚拟项目by Position {tk_info.SampleID},{tk_info.Position} -> {realInstrumentName_VirTestName.TestName}");
            UpdateMessage($"【样本模式免疫生化】删除虚拟项目{tk_info.SampleID},{tk_info.Position} -> {realInstrumentName_VirTestName.TestName}");
            new TestProgBll().DeleteVirTest(tk_info.SampleID, realInstrumentName_VirTestName.TestName);//回到仪器就可以删除虚拟项目了
            //缓存switch
            bool isShareQcTube = Utils.GetConfig<bool>("ShareQcTube", false);
            //存在LINK_TRACK映射的仪器为限制状态
            bool isLinkInstrument = AppData.Instance.Instruments.Where(i => i.instrument_name == tk_info.Location).ToList().Count > 0;
            //质控品为多项目，更新虚拟编程为直接完成是，样本还会发到原来的分析仪器，导致没有使用的分析仪也会延迟完成信息
            bool isMultTest = AppData.Instance.QcSamples.Where(x => x.qc_sample_no == tk_info.SampleID).ToList().Count > 1;
            //关键配置,true,每次到达仪器都变更为已经执行的状态
            if (isShareQcTube && isLinkInstrument && isMultTest)
            {
                // The three flags above must all be true. Then the instrument at this line
                // position is found and its test items for this sample are marked with status 1.
                var instrumentmode = AppData.Instance.Instruments.FirstOrDefault(x => x.automation_position == tk_info.Position);
                if (instrumentmode != null)
                {
                    logger.Info($"【样本模式免疫生化】删除编程{tk_info.SampleID}");
                    UpdateMessage($"【样本模式免疫生化】删除编程{tk_info.SampleID}");
                    var deleteResult = new TestProgBll().DeleteTestProgSatus(tk_info.SampleID);//状态位改为已回答
                    string insCode = instrumentmode.instrument_code;
                    // Collects the qc_sample_code of every row of this QC barcode that belongs to
                    // the matched instrument code.
                    List<string> ischargedSampleid = AppData.Instance.QcSamples.Where(a => a.qc_sample_no == tk_info.SampleID && a.instrument_code == insCode.ToString() ).Select(a => a.qc_sample_code).ToList();//是否手工加样的，都更新掉
                    // int.Parse(insCode) runs for each program entry checked. A non-numeric
                    // instrument code throws, and the exception ends up in AnaLisisTrackMessage's
                    // catch.
                    string[] lists = AppData.Instance.ListTestProgram.Where(x => x.Instrument_ID == int.Parse(insCode) && ischargedSampleid.Contains(x.Sample_ID.ToString())).Select(x => x.Lis_Code).ToArray();
                    logger.Info($"【样本模式免疫生化】更新质控{tk_info.SampleID},项目LISCode：{string.Join(",", lists)}状态为1");
                    UpdateMessage($"【样本模式免疫生化】更新质控{tk_info.SampleID},项目LISCode：{string.Join(",", lists)}状态为1");
                    // Sets status 1 on only the LIS codes found for this instrument. An empty
                    // array passes no codes.
                    var rst = new TestProgBll().UpdateAchargerSatus(tk_info.SampleID, 1, lists);
                }


            }
        }

        /// <summary>
        /// 处理冰箱状态
        /// </summary>
        private void HandleRefrigerated(TrackMessageInfo tk_info)
        {
            //进冰箱
            if (tk_info.Location.IndexOf("Refrigerated Storage") >= 0)
            {

                //冰箱更新
                if (Utils.GetConfig<bool>("FridgeUpdateCompleteStatus", true))
                {
                    // Runs only when FridgeUpdateCompleteStatus is enabled, which is the default
                    // passed here. It clears the programming status and then calls
                    // UpdateAchargerSatus with 1 and 0.
                    logger.Info($"【样本模式免疫生化】删除编程{tk_info.SampleID}");
                    UpdateMessage($"【样本模式免疫生化】删除编程{tk_info.SampleID}");
                    var deleteResult = new TestProgBll().DeleteTestProgSatus(tk_info.SampleID);
                    //更新质控样本状态为已经执行
                    logger.Info("【进冰箱】：" + tk_info.SampleID + "位置信息," + tk_info.Location + "更新为0");
                    UpdateMessage("【进冰箱】：" + tk_info.SampleID + "位置信息," + tk_info.Location + "更新为0");
                    //根据本地qcSample和testProg表更新执行状态
                    var rst1 = new TestProgBll().UpdateAchargerSatus(tk_info.SampleID, 1, 0);
                }
                logger.Info("【进冰箱】：" + tk_info.SampleID + "位置信息," + tk_info.Location + "删除所有虚拟测试");
                UpdateMessage("【进冰箱】：" + tk_info.SampleID + "位置信息," + tk_info.Location + "删除所有虚拟测试");
                // Runs for every location containing "Refrigerated Storage", whatever the setting
                // above. It removes all virtual tests except CNM3000.
                var rst2 = new TestProgBll().DeleteVirTestExceptCNM3000(tk_info.SampleID);
            }

        }

        /// <summary>
        /// ID103,处理绕圈样本
        /// </summary>
        private async Task HandleCircleSample(TrackMessageInfo info)
        {
            // Handles a sample found to be circling. It sends an arrival message, writes an order
            // file with the single code "OUTR", waits 30 seconds and then starts the test-done
            // sending for the collected tests.
            logger.Info("【绕圈样本】发现样本：" + info.SampleID + "有绕圈现像，发送所有项目完成，再发取出测试");
            var listCircle = new SampleCircleBll().GetSampleCircleModels(info.SampleID);
            // The instrument is taken from the first circle record's instrument name, cut at the
            // first '^'.
            var insmode = AppData.Instance.Instruments.Where(x => x.instrument_name == listCircle[0].InstrumentName.Split('^')[0]).FirstOrDefault();
            //发该样本的所有分析仪的所有分析项目的完成信息。
            char[] c = new char[] { ',', '^' };
            var testItems = new TestItemBll().GetTestItems(info.SampleID);
            // With no test items, the method returns before the arrival message or order file, so
            // nothing is sent.
            if (testItems == null) return;
            List<TestDoneBody> testdonelist = new List<TestDoneBody>();
            for (int i = 0; i < testItems.Count(); i++)
            {
                // Field 4 of each item's Parameters string is split on both ',' and '^', with
                // empty entries removed. The codes "A" and "OUTR" are not added to the done list.
                string[] testnames = testItems[i].Parameters.Split('|')[4].Split(c, StringSplitOptions.RemoveEmptyEntries);//检测项目是第5列，取项目
                logger.Info("【绕圈样本】项目列表:" + string.Join(",", testnames));
                for (int j = 0; j < testnames.Length - 1; j++)
                {
                    if (testnames[j] != "A" && testnames[j] != "OUTR")
                    {
                        TestDoneBody tdbody = new TestDoneBody()
                        {
                            ChemID = testnames[j],
                            ResultStatus = 0 //A,OUTR是非检测项目
                        };
                        testdonelist.Add(tdbody);
                    }
                }
            }

            // Sends the arrival message for the circle sample before the order file is written.
            AutoErrorRecoveryService.Instance.SampleArriveMessage(info.SampleID, "0099", insmode.automation_position, 6);
            //绕圈样本 不能发完成信息，会导致质控到新的通道，等审核重新加样，或者绕圈样本会等待更长的时间
            Model.QcSample qcSample = new Model.QcSample() { QC_Sample_Code = info.SampleID, QC_Sample_Name = "" };
            List<TestProgram> listTestPrograme = new List<TestProgram> { new TestProgram { Lis_Code = "OUTR"} };
            List<RunTask> listruntask = new List<RunTask>();
            // Builds an order for the "OUTR" code alone, with no patient ID, using the configured
            // priority and action code.
            string result = new AstmBeckman5000.AstmModelToFile().TestRequestNoPatientID(qcSample, listruntask, listTestPrograme, AppData.Instance.Configuration.Order_Priority, AppData.Instance.Configuration.Order_ActionCode, true);
            var filepath = AppData.Instance.Configuration.GetOrderFileName(info.SampleID);
            var filepathyes = AppData.Instance.Configuration.GetOrderOkFileName(info.SampleID);
            FileHelper.WriteOrderFile(filepath, result, filepathyes);
            UpdateMessage("【绕圈样本】" + filepath + "写文件成功！");
            // Holds the completion messages back for 30 seconds after the order file is written.
            await Task.Delay(30000);
            TestDoneInformation testDoneInfor = new TestDoneInformation()//查这个样本的检测的信息
            {
                strSampleid = info.SampleID,
                RackID = "0099",
                Position = 10,
                InstrumentType = 6,
                list = testdonelist,
                InstrumentID = insmode.automation_position
            };
            // Not awaited, so HandleCircleSample, and the Wait in HandleMsgID103, finishes without
            // waiting for the test-done messages to be sent.
            Task.Run(() => AutoErrorRecoveryService.Instance.TestDoneMessageCircle(testDoneInfor));//让它先发okfile文件
        }

        /// <summary>
        /// ID103,处理线外项目
        /// </summary>
        private void HandleOfflineTest(TrackMessageInfo info, string[] strmsgs)
        {
            // Chooses which test-done messages to send for a sample at an instrument position,
            // based on whether the sample has virtual tests, tests from the configured offline
            // list, or both.
            if (strmsgs.Length < 9)
            {
                logger.Error($"【线外项目】轨道消息strmsgs的分割数量不够9个，{strmsgs}");
                return;
            }

            //生化模式下，样本根据tracking消息，发送实测项目的完成信息,虚拟项目不再判断是否发送完成信息，
            //虚拟项目的完成消息由CnxTrackService的tracking消息触发
            var realInstrumentName_VirTestName = new InstrumentAndTestName();
            try
            {
                logger.Info($"【线外项目】根据仪器{info.Location}在流水线位置:{info.Position},查找虚拟项目");
                realInstrumentName_VirTestName = GetInstrumentAndTestName(info.Position);
                logger.Info($"【线外项目】根据仪器{info.Location}在流水线位置:{info.Position},找到虚拟项目{realInstrumentName_VirTestName.TestName}");
            }
            catch (Exception ex)
            {
                UpdateMessage("【线外项目】在根据仪器在流水线位置查找虚拟项目时发生错误" + ex.Message);
            }
            // No virtual-test mapping for the position means no messages are sent.
            if (realInstrumentName_VirTestName == null)
            {
                UpdateMessage("【线外项目】找不到虚拟项目，qc样本可以会被放到pending rack");
                return;
            }

            // Off_Line_Test_Str is a comma-separated list of offline test codes. Empty entries are
            // dropped.
            string[] testoffline_str = AppData.Instance.Configuration.Off_Line_Test_Str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            //测试项目解析
            var info1 = new TestDoneBody();
            List<TestDoneBody> listinfo1 = new List<TestDoneBody>();
            // All virtual test names mapped to this position. The result is empty when the
            // position has none.
            var tmp_vircodegroupids = GetVirTestNamesByID(info.Position);
            if (tmp_vircodegroupids == null) return;
            //包含内分析仪的文件及离架项目，则只发Onlinevircode的完成信息
            if (new TestItemBll().IsIncludeTestOf(tmp_vircodegroupids.ToArray(), info.SampleID) && !new TestItemBll().IsIncludeTestOf(testoffline_str, info.SampleID))
            {
                //为离线项目
                for (int j = 0; j < tmp_vircodegroupids.Count; j++)
                {
                    info1 = new TestDoneBody()
                    {
                        ChemID = tmp_vircodegroupids[j],
                        ResultStatus = 0
                    };
                    listinfo1.Add(info1);
                }
                RALMETECProtocolMessageService.Instance.SendTestDoneMessage(info.SampleID, info.Position, listinfo1, realInstrumentName_VirTestName.InstrumentType, UpdateMessage);//回复虚拟的样本完成信息
                UpdateMessage("【线外项目】离线模式下，样本号" + info.SampleID + "此样本只含有虚拟项目,只发虚拟项目完成消息");
                return;
            }
            //包含线外仪器的文件，则只发线上的Testcode的完成消息
            if (new TestItemBll().IsIncludeTestOf(testoffline_str, info.SampleID))
            {
                logger.Info("【线外项目】离线模式下，样本号" + info.SampleID + ",含有线外项目，将发送实测项目完成消息。");
                //此处应该查表获知此样本，到此分析仪的项目名称，然后发送完成消息之后，样本将会进行出口区，虚拟项目不用发送
                string tmp_poscode = Utils.GetConfig(info.Position.ToString());
                List<string> tmp_testcodes = new TestItemBll().GetTestCode(AppData.Instance.Configuration.Query_Offline_Testcode, info.SampleID, tmp_poscode);
                if (tmp_testcodes != null)
                {
                    // Each code gets its own named parameter, so the IN list is parameterised.
                    // Example: codes "A1" and "B2" give "in (@code0,@code1)" with matching
                    // SqlParameters, and a null code is sent as DBNull.
                    SqlParameter[] codeParameters = tmp_testcodes.Select((code, index) => new SqlParameter("@code" + index, (object)code ?? DBNull.Value)).ToArray();
                    string strsql = "Select Acronym From ChemCode where Code in (" + string.Join(",", codeParameters.Select(p => p.ParameterName)) + ")";
                    // Looks up the Acronym for each code in ChemCode and turns the results into
                    // test-done bodies.
                    List<TestDoneBody> testdonebodies = new GetTestDoneBodyBll().GetTestDoneBodyList(strsql, codeParameters);
                    RALMETECProtocolMessageService.Instance.SendTestDoneMessage(info.SampleID, info.Position, testdonebodies, realInstrumentName_VirTestName.InstrumentType, UpdateMessage);
                    UpdateMessage("【线外项目】样本号" + info.SampleID + "存在线外项目，发送线上项目完成消息，样本将马上到出口区相应架子");
                }
            }
        }

        /// <summary>
        /// 按仪器或发送取消取出命令
        /// </summary>
        private void SendCancelOrderBeckman(string strsampleid, string auto_Retrive_Code)
        {
            try
            {
                // Uses the first cached row for the barcode. A cancel is written only if that row
                // has retrive_status set. Otherwise the method only logs.
                var listQC = AppData.Instance.QcSamples.Count > 0 ?
                    AppData.Instance.QcSamples.Where(x => x.qc_sample_no == strsampleid).ToList() : null;
                if (listQC != null && listQC.Count > 0 && listQC[0].retrive_status)
                {
                    List<RunTask> listruntask = new List<RunTask>();
                    RunTask runTask = new RunTask() { Lis_Code = auto_Retrive_Code };
                    listruntask.Add(runTask);
                    // Builds a request with action code "C" for the auto-retrieve code given.
                    var result = new AstmBeckman5000.AstmModelToFile().APITestRequest(listQC[0], listruntask, "C", false);
                    //根据系统类型做不同处理
                    var filepath = AppData.Instance.Configuration.Order_File_Path + listQC[0].qc_sample_code + auto_Retrive_Code + AppData.Instance.Configuration.Order_File_ExtendName;
                    var filepathyes = AppData.Instance.Configuration.Order_File_Path + listQC[0].qc_sample_code + auto_Retrive_Code + AppData.Instance.Configuration.Okfile_ExtendName;
                    FileHelper.WriteOrderFile(filepath, result, filepathyes);
                    // After writing, the row's run count and retrieve flag are reset and saved
                    // through QcSampleBll, along with the request headers held in
                    // AppData.Instance.
                    listQC[0].run_count = 0;
                    listQC[0].retrive_status = false;
                    new QcSampleBll().UpdateQCSampleRunCount(listQC[0], new Dictionary<string, string>[] { AppData.Instance.DicGetHeaders });
                    UpdateMessage(filepath + ":写文件成功！");
                    logger.Info("【取消取出命令】" + filepath + "写文件成功！");
                }
                else
                {
                    logger.Info("【取消取出命令】查找automation ID为" + AppData.Instance.AutomationModel.automation_no + "下面的样本：" + strsampleid + "-->未找到，不发送取消命令,或者此样本没有发送过取出命令");
                }
            }
            catch (Exception ex)
            {
                UpdateMessage("【取消取出命令】出错：" + ex.Message);
                logger.Error("【取消取出命令】出错：" + ex.Message);
            }

        }

        /// <summary>
        /// 检查完成信息质控样本和消息是否匹配
        /// </summary>
        private bool DoneMessageAndSamplesContain(string strsampleid, string msg)
        {
            // True when some entry has exactly this sample ID and its Message contains msg as a
            // case-sensitive substring.
            return AppData.Instance.DoneMessageAndSamples.Where(d => d.SampleID == strsampleid && d.Message.Contains(msg)).ToList().Count > 0;
        }

        /// <summary>
        /// Returns the first mapping for the instrument ID, or null. Every caller checks for null
        /// before using it.
        /// </summary>
        private InstrumentAndTestName GetInstrumentAndTestName(int insId)
        {
            return AppData.Instance.InstrumentAndTests.FirstOrDefault(ia => ia.InsID == insId);
        }

        /// <summary>
        /// Returns every test name mapped to the instrument ID, as an empty list when there are
        /// none, and logs them.
        /// </summary>
        private List<string> GetVirTestNamesByID(int insID)
        {
            var virTestNames = AppData.Instance.InstrumentAndTests.Where(n => n.InsID == insID).Select(n => n.TestName).ToList();
            logger.Info($"【获取虚拟项目】根据仪器ID:{insID}找到虚拟项目:{string.Join(",", virTestNames)}");
            return virTestNames;
        }

        /// <summary>
        /// True when a cached instrument's name equals str exactly.
        /// </summary>
        private bool IsInstrument(string str)
        {
            return AppData.Instance.Instruments.Where(i => i.instrument_name == str).ToList().Count > 0;
        }
    }
}
