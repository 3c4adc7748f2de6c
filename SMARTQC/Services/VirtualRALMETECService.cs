/*
 * Listens on the configured TCP port for a virtual RALMETEC instrument. Each accepted connection
 * is published as AppData's VirRALMETECSocket, which AutoErrorRecoveryService sends on. A receive
 * loop per connection only logs incoming data and closes the socket when the peer leaves.
 * VirRALMETECConn must run before any sample-arrival message can be sent.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using NLog;

namespace SMARTQC.Services
{
    /// <summary>
    /// 虚拟仪器(RALMETEC)连接服务：监听Cnx_Vir_Instrument_Port，接入的连接作为VirRALMETECSocket
    /// </summary>
    public class VirtualRALMETECService
    {
        private static VirtualRALMETECService _instance = null;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly object _lock = new object();
        /// <summary>
        /// Stored by VirRALMETECConn and used by the accept and receive threads.
        /// </summary>
        private Action<string> updateMessageCallback;

        private VirtualRALMETECService() { }

        public static VirtualRALMETECService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new VirtualRALMETECService();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// A failing callback is caught so it cannot end the accept or receive loops, and the
        /// message is logged either way.
        /// </summary>
        private void UpdateMessage(string message)
        {
            try
            {
                updateMessageCallback?.Invoke(message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "调用消息更新回调时发生错误: " + message);
            }
            logger.Info(message);
        }

        public void VirRALMETECConn(Action<string> callback)
        {
            updateMessageCallback = callback;
            int port = AppData.Instance.Configuration.Cnx_Vir_Instrument_Port;
            // A port of zero or below turns the service off, and no socket is opened.
            if (port <= 0)
            {
                logger.Info("未配置虚拟仪器端口，不启动虚拟仪器服务");
                return;
            }
            try
            {
                Socket sk = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Binds on all IPv4 interfaces. A port already in use throws into the catch below.
                sk.Bind(new IPEndPoint(IPAddress.Any, port));
                // The backlog is 1, so at most one connection waits to be accepted.
                sk.Listen(1);
                UpdateMessage("虚拟仪器服务器启动成功,端口" + port + ",等待连接.....");
                Task.Run(() => AcceptVirConnect(sk));
            }
            catch (Exception ex)
            {
                UpdateMessage(ex.Message);
                logger.Error(ex, "VirRALMETECConn:");
            }
        }

        private void AcceptVirConnect(Socket sk)
        {
            try
            {
                while (true)
                {
                    var socket = sk.Accept();
                    // Each new connection replaces the previous one in AppData. The older socket
                    // keeps its own receive loop until its peer disconnects.
                    AppData.Instance.VirRALMETECSocket = socket;
                    UpdateMessage("√" + socket.RemoteEndPoint + ":虚拟仪器连接成功！");
                    Task.Run(() => ReceiveVirMessage(socket));
                }
            }
            catch (Exception ex)
            {
                // An accept failure ends the loop, and no further connections are taken.
                UpdateMessage(ex.Message);
                logger.Error(ex, "AcceptVirConnect:");
            }
        }

        /// <summary>
        /// 读取对方消息(仅记录)，对方断开时关闭连接
        /// </summary>
        private void ReceiveVirMessage(Socket socket)
        {
            var buffer = new byte[4096];
            try
            {
                int length;
                // Receive returns 0 when the peer closes the connection normally, which ends the
                // loop.
                while ((length = socket.Receive(buffer)) > 0)
                {
                    // The 32-bit value at offset 4 is logged as the message ID only when at least
                    // 8 bytes arrived. One read may hold part of a message or several messages.
                    logger.Info("收到虚拟仪器消息,长度:{len},消息ID:{id}", length, length >= 8 ? BitConverter.ToInt32(buffer, 4) : 0);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "ReceiveVirMessage:");
            }
            UpdateMessage("虚拟仪器连接退出");
            // AppData may still reference this closed socket. Senders check Connected before using
            // it.
            socket.Close();
        }
    }
}
