/*
 * A process-wide holder of a concurrent string queue. Callers reach it through the static mqmsg
 * property, which creates the single instance on first access and then keeps returning it, so
 * every caller shares one queue.
 */
using System.Collections.Concurrent;

namespace Model.APIModel
{
    public class MQMsg
    {
        private static MQMsg _mqmsg;

        public ConcurrentQueue<string> msgstrs { get; set; } = new ConcurrentQueue<string>();

        public static MQMsg mqmsg
        {
            get
            {
                if (_mqmsg == null)
                {
                    return _mqmsg = new MQMsg();
                }
                else
                {
                    return _mqmsg;
                }

            }
        }
    }
}
