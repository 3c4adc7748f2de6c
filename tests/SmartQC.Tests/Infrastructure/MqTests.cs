/*
 * Sends JSON strings over RabbitMQ through MyRabbitMQ and checks that they arrive, in send order,
 * in MQMsg.mqmsg.msgstrs, the process-wide queue that GetJsonMsgNew fills. It also checks that
 * both receive methods return without error on a closed connection, with GetJsonMsg handing back
 * an empty bag.
 */
using System;
using System.Threading;
using Bll.APIInfoToClient;
using Model.APIModel;
using Xunit;

namespace SmartQC.Tests.Infrastructure
{
    /// <summary>RabbitMQ through the program's MyRabbitMQ (MQHostName/MQPort/MQUserName/MQPassword from config).</summary>
    public class MqTests
    {
        [Fact]
        public void JsonSentOnQueueArrivesInMqMsg()
        {
            var mq = new MyRabbitMQ();
            using (var conn = mq.connection())
            {
                string queue = "smartqc.test." + Guid.NewGuid().ToString("N");
                string json;
                // msgstrs is shared static state, so it is emptied first and only this test's two
                // messages are counted.
                while (MQMsg.mqmsg.msgstrs.TryDequeue(out json)) { }

                // The consumer is attached before anything is sent; the loop below then waits up
                // to ten seconds for both messages.
                mq.GetJsonMsgNew(conn, queue);
                mq.SendJson(conn, queue, "{\"ID\":1}");
                mq.SendJson(conn, queue, "{\"ID\":2}");

                var deadline = DateTime.Now.AddSeconds(10);
                while (MQMsg.mqmsg.msgstrs.Count < 2 && DateTime.Now < deadline) Thread.Sleep(50);
                Assert.True(MQMsg.mqmsg.msgstrs.TryDequeue(out json));
                Assert.Equal("{\"ID\":1}", json);
                Assert.True(MQMsg.mqmsg.msgstrs.TryDequeue(out json));
                Assert.Equal("{\"ID\":2}", json);
            }
        }

        [Fact]
        public void ClosedConnectionReceivesNothing()
        {
            var mq = new MyRabbitMQ();
            var conn = mq.connection();
            conn.Close();
            System.Collections.Concurrent.ConcurrentBag<string> list;
            mq.GetJsonMsg(conn, "smartqc.test.closed", out list);
            Assert.Empty(list);
            // The test passes only if this call does not throw on the closed connection.
            mq.GetJsonMsgNew(conn, "smartqc.test.closed");
        }
    }
}
