/*
 * Carries ASTM messages over a connected socket using the ENQ/ACK/NAK/EOT handshake bytes.
 * SocketSendMsg sends ENQ, then sends one frame per reply, resends a frame on NAK, and finishes
 * with EOT. ReceiveSocket acknowledges ENQ and complete frames, collecting each frame as a hex
 * string until EOT or until the peer closes. Both read into 1024-byte buffers and inspect what
 * they receive through byteToHex and NewBytes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace AstmBeckman5000
{
    public  class SocketASTM
    {
        /// <summary>
        /// Formats each byte as two uppercase hex digits plus a space, so {0x02, 0x0A} gives "02 0A
        /// "; an empty array yields null.
        /// </summary>
        public static string byteToHex(byte[] bytes)
        {
            string returnStr = null;
            if (bytes.Length != 0)
            {
                foreach (var byteItem in bytes)
                {
                    returnStr += byteItem.ToString("X2") + " ";
                }
            }
            return returnStr;
        } 

        /// <summary>
        /// Walks backward from the last index down to 1 and removes one zero value for each zero
        /// found there, so the zero-filled unused tail of a receive buffer is dropped.
        /// </summary>
        public static byte[] NewBytes(byte[] bytes)
        {
            List<byte> list = bytes.ToList();
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list[i] == 0x00)
                {
                    list.Remove(list[i]);
                }
            }
            return list.ToArray();
        }

        public static void SocketSendMsg(Socket socket, string[] sendmsg)
        {
            bool IsConsult = false;
            byte[] msgRecByte = new byte[1024];
            List<string> msgRecList = new List<string>();
            int frameIndex = 0;
            bool sending = true;
            while(sending)
            {
                //1、消息头
                //1.1、发送询问
                if (IsConsult == false)
                {
                    socket.Send(new byte[] { 0x05 });
                    Console.WriteLine("发送询问[ENQ]");
                    IsConsult = true;
                }

                //2、消息文本
                //2.1、发送
                if (IsConsult == true)
                {
                    if (socket.Receive(msgRecByte) == 0)
                    {
                        break;//对方已关闭连接
                    }
                    // Each reply is kept as hex, but only its first byte decides what happens
                    // next.
                    msgRecList.Add(!string.IsNullOrEmpty(byteToHex(NewBytes(msgRecByte))) ? byteToHex(NewBytes(msgRecByte)) : null);
                    //NAK：询问被拒绝则重新询问，帧被拒绝则重发该帧
                    if (msgRecByte[0] == 0x15)
                    {
                        if (frameIndex == 0)
                        {
                            IsConsult = false;
                            continue;
                        }
                        frameIndex--;
                    }
                    if (msgRecList.Count > 0)
                    {
                        if (frameIndex == sendmsg.Length)
                        {
                            socket.Send(new byte[] { 0x04 });
                            IsConsult = false;
                            frameIndex = 0;
                            msgRecList.Clear();
                            sending = false;
                            Console.WriteLine("发送完毕[EOT]");
                        }
                        else
                        {
                            // Frames go out as the UTF-8 bytes of the given strings; no framing
                            // bytes are added here.
                            socket.Send(Encoding.UTF8.GetBytes(sendmsg[frameIndex]));
                            Console.WriteLine(sendmsg[frameIndex]);
                            frameIndex++;
                        }
                    }
                  
                }
            }
        } 
        public static ConcurrentQueue<string> ReceiveSocket(Socket socket)
        {
            byte[] buffByte = new byte[1024];
            ConcurrentQueue<string> concurMsgQue = new ConcurrentQueue<string>();
            while (socket.Connected)
            {
                // Clearing first keeps bytes left from a longer earlier read out of this read's
                // hex form.
                Array.Clear(buffByte, 0, buffByte.Length);
                if (socket.Receive(buffByte) == 0)
                {
                    break;//对方已关闭连接
                }
                //控制字符接收与回复
                //1、确认收到回复"ACK”
                if (byteToHex(NewBytes(buffByte)).StartsWith("05"))
                {
                    socket.Send(new byte[] { 0x06 });
                }
                //2、发送检验数据方法
                if (byteToHex(NewBytes(buffByte)).StartsWith("02"))
                {
                    concurMsgQue.Enqueue(byteToHex(NewBytes(buffByte)));
                    //帧以LF(0A)结束，回复ACK
                    if (byteToHex(NewBytes(buffByte)).TrimEnd().EndsWith("0A"))
                    {
                        socket.Send(new byte[] { 0x06 });
                    }
                }
                //3、传输结束EOT，不回复。
                if (byteToHex(NewBytes(buffByte)).StartsWith("04"))
                {
                    break;
                }
              
            }
            return concurMsgQue;
        }
    }
}
