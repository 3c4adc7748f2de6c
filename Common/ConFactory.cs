/*
 * Carries the host, port and credentials that MQServer.ConnMQ copies into a RabbitMQ
 * ConnectionFactory.
 */
namespace MQ
{
    /// <summary>
    /// RabbitMQ连接参数
    /// </summary>
    public class ConFactory
    {
        public string HostName { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
