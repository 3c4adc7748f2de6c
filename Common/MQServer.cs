/*
 * Opens RabbitMQ connections and sends or receives UTF-8 text through the default exchange, where
 * the queue name is the routing key. Every operation first declares the queue as durable,
 * non-exclusive and not auto-deleted, so either a sender or a receiver can run first. If the queue
 * was already declared with other settings, that call fails.
 */
using System.Collections.Concurrent;
using System.Text;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace MQ
{
    /// <summary>
    /// RabbitMQ收发，队列名即路由键(默认交换机)
    /// </summary>
    public class MQServer
    {
        public IConnection ConnMQ(ConFactory conFactory)
        {
            var factory = new ConnectionFactory
            {
                HostName = conFactory.HostName,
                Port = conFactory.Port,
                UserName = conFactory.UserName,
                Password = conFactory.Password
            };
            return factory.CreateConnection();
        }

        public void SendJson(IConnection connection, string queueName, string json)
        {
            using (var channel = connection.CreateModel())
            {
                Declare(channel, queueName);
                var props = channel.CreateBasicProperties();
                props.Persistent = true;
                // Persistent delivery into a durable queue lets the message survive a broker
                // restart.
                channel.BasicPublish("", queueName, props, Encoding.UTF8.GetBytes(json));
            }
        }

        /// <summary>
        /// 取一条消息放入list，队列为空时不取
        /// </summary>
        public void ReceiveMsg(IConnection connection, string queueName, ref ConcurrentBag<string> list)
        {
            using (var channel = connection.CreateModel())
            {
                Declare(channel, queueName);
                // Auto-ack removes the message from the queue as soon as it is fetched, even if
                // later processing fails. A null result means the queue was empty.
                var result = channel.BasicGet(queueName, true);
                if (result != null)
                    list.Add(Encoding.UTF8.GetString(result.Body.ToArray()));
            }
        }

        /// <summary>
        /// 持续消费，每条消息放入 Model.APIModel.MQMsg.mqmsg.msgstrs
        /// </summary>
        public void ReceiveMsgNew(IConnection connection, string queueName)
        {
            // The channel is not disposed, because the consumer keeps receiving on it after this
            // method returns.
            var channel = connection.CreateModel();
            Declare(channel, queueName);
            var consumer = new EventingBasicConsumer(channel);
            // Each delivery is appended to a shared static queue. With auto-ack set on the next
            // line, the message is already gone from the broker at that point.
            consumer.Received += (sender, e) => Model.APIModel.MQMsg.mqmsg.msgstrs.Enqueue(Encoding.UTF8.GetString(e.Body.ToArray()));
            channel.BasicConsume(queueName, true, consumer);
        }

        private static void Declare(IModel channel, string queueName)
        {
            channel.QueueDeclare(queueName, true, false, false, null);
        }
    }
}
